// Stand-in for the Cinemachine package: src/ only imports the namespace.
namespace Cinemachine { }
