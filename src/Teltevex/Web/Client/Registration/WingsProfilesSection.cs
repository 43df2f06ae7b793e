/*
 * Configuration section handler that turns each element child of its section into a
 * WingsAppProfile. Most attributes are read as strings. IsDefault and ProfileType are parsed, with
 * false and 0 as defaults. ConfigHelper.GetWingsApps receives the returned list through GetSection
 * when this handler is registered for that section.
 */
using Teltevex.Web.Client.Registration.Entity;
using Teltevex.Web.Client.Registration.Helpers;
using System;
using System.Collections.Generic;
using System.Configuration;
using Cybele.Thinfinity.Settings.VirtualUI;

namespace Teltevex.Web.Client.Registration
{
    /// <summary>
    /// CustomConfiguration class
    /// </summary>
    public class WingsProfilesSection : IConfigurationSectionHandler
    {
        /// <summary>
        /// GetValue
        /// </summary>
        /// <param name="node"></param>
        /// <param name="AttrName"></param>
        /// <returns></returns>
        private string GetValue(System.Xml.XmlNode node, string AttrName)
        {
            try
            {
                // A missing attribute makes the indexer return null, so reading .Value throws. The
                // catch below turns that, like an empty value, into an empty string.
                string nValue = node.Attributes[AttrName].Value;
                if ((nValue != null) && (nValue.Length > 0))
                {
                    return nValue;
                }
                //return an empty string if no value was found
                return string.Empty;
            }
            catch (Exception)
            {
                //return an empty string if it throws an error
                return string.Empty;
            }
        }

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="configContext"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public object Create(object parent, object configContext, System.Xml.XmlNode section)
        {

            List<WingsAppProfile> wingsAppProfiles = new List<WingsAppProfile>();
            foreach (System.Xml.XmlNode node in section.ChildNodes)
            {
                // Comments and other non-element nodes are no profile.
                if (node.NodeType != System.Xml.XmlNodeType.Element)
                    continue;
                bool isDefault = false;
                int profileType = 0;
                // Unparsable text keeps the defaults: IsDefault "yes" stays false, and ProfileType
                // "abc" stays 0, which is then cast to ProfileKind.
                ConfigHelper.ParseBool(GetValue(node, "IsDefault"), ref isDefault);
                ConfigHelper.ParseInt(GetValue(node, "ProfileType"), ref profileType);
                // Only these named attributes are read; any other attribute on the element is
                // ignored.
                WingsAppProfile app = new WingsAppProfile
                {
                    AppType = GetValue(node, "AppType"),
                    ProfileName = GetValue(node, "ProfileName"),
                    VirtualPath = GetValue(node, "VirtualPath"),
                    HomePage = GetValue(node, "HomePage"),
                    FileName = GetValue(node, "FileName"),
                    StartDirectory = GetValue(node, "StartDirectory"),
                    Argument = GetValue(node, "Argument"),
                    IsDefault = isDefault,
                    ProfileType = (ProfileKind)profileType,
                };
                wingsAppProfiles.Add(app);
            }


            // A section with no element children yields an empty list, not null.
            return wingsAppProfiles;
        }


    }
}
