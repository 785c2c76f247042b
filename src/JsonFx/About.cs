using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace JsonFx
{
    /// <summary>
    /// Encapsulates assembly meta-data
    /// </summary>
    public sealed class About
    {
        #region Fields

        /// <summary>
        /// Name, GUID and version definitions.
        /// </summary>
        public readonly System.Version Version;
        /// <summary>
        /// Assembly.FullName is the display name, combining the simple name with version, culture
        /// and public key token.
        /// </summary>
        public readonly string FullName;
        public readonly string Name;
        public readonly string Configuration;

        /// <summary>
        /// Extra information.
        /// </summary>
        public readonly string Copyright;
        public readonly string Title;
        public readonly string Description;
        public readonly string Company;

        #endregion Fields

        #region Init

        public About(Assembly assembly)
        {
            AssemblyName name = assembly.GetName();

            FullName = assembly.FullName;
            Version = name.Version;
            Name = name.Name;

            // GetCustomAttribute returns null when the attribute is missing, and the as-cast plus
            // null check turn that into String.Empty; the same pattern repeats for the four
            // attributes below.
            AssemblyCopyrightAttribute copyright = Attribute.GetCustomAttribute(
                    assembly, typeof(AssemblyCopyrightAttribute)) as
                AssemblyCopyrightAttribute;
            Copyright = copyright != null ? copyright.Copyright : String.Empty;

            AssemblyDescriptionAttribute description = Attribute.GetCustomAttribute(
                    assembly, typeof(AssemblyDescriptionAttribute)) as
                AssemblyDescriptionAttribute;

            Description = description != null ? description.Description : String.Empty;

            AssemblyTitleAttribute title = Attribute.GetCustomAttribute(
                    assembly, typeof(AssemblyTitleAttribute)) as
                AssemblyTitleAttribute;
            Title = title != null ? title.Title : String.Empty;

            AssemblyCompanyAttribute company = Attribute.GetCustomAttribute(
                    assembly, typeof(AssemblyCompanyAttribute)) as
                AssemblyCompanyAttribute;
            Company = company != null ? company.Company : String.Empty;

            AssemblyConfigurationAttribute config = Attribute.GetCustomAttribute(
                    assembly, typeof(AssemblyConfigurationAttribute)) as
                AssemblyConfigurationAttribute;
            Configuration = config != null ? config.Configuration : String.Empty;
        }

        #endregion Init

        /// <summary>
        /// Built from the assembly that defines About, so it reports this library's own metadata
        /// regardless of which assembly reads it.
        /// </summary>
        public static readonly About Fx = new About(typeof(About).Assembly);
    }
}
