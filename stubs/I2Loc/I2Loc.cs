// Stand-in for the I2 Localization plug-in (I2.Loc): src/ only imports the namespace.
namespace I2.Loc { }
