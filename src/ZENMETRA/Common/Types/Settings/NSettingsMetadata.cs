using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

namespace ZENMETRA.Common.Types.Settings
{
    /// <summary>
    /// Per-type cache listing which properties of a settings type are saved, keyed by their
    /// serialized name.
    /// </summary>
    internal sealed class NSettingsMetadata
    {
        private static ConcurrentDictionary<Type, NSettingsMetadata> _metadataCache;
        private static object _mutex;
        /// <summary>
        /// Types whose metadata is being loaded under _mutex.
        /// </summary>
        private static HashSet<Type> _loading = new HashSet<Type>();

        public System.Type SettingType { get; private set; }
        /// <summary>
        /// Null until LoadMetadata fills it.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, NSettingPropertyMetadata> Properties;

        public NSettingsMetadata(System.Type type)
        {
            this.SettingType = type;
        }

        static NSettingsMetadata()
        {
            _mutex = new object();
            _metadataCache = new ConcurrentDictionary<Type, NSettingsMetadata>();
        }

        public static NSettingsMetadata GetSettingMetadata( Type settingType )
        {
            // Rejects types that do not derive from NSettingsBase. A null type passes the check as
            // false and then throws NullReferenceException while building the message.
            if( !typeof(NSettingsBase).IsAssignableFrom( settingType ) )
            {
                throw new Exception( string.Format(
                    "Settings type must inherit from '{0}'", settingType.FullName ) );
            }

            NSettingsMetadata metadata = null;
            // Fast path without the lock. The second lookup under the lock makes LoadMetadata run
            // once per type even when threads race.
            _metadataCache.TryGetValue( settingType, out metadata );
            if( metadata == null )
            {
                lock( _mutex )
                {
                    _metadataCache.TryGetValue(settingType, out metadata);
                    // LoadMetadata calls back into this method for nested settings types while
                    // the lock is held. Monitor locks are reentrant, so the same thread does not
                    // block itself. A type that is already loading, such as one with a property of
                    // its own type, is skipped there and gives null.
                    if( metadata == null && _loading.Add( settingType ) )
                    {
                        try
                        {
                            metadata = LoadMetadata( settingType );
                            _metadataCache.TryAdd(settingType, metadata);
                        }
                        finally
                        {
                            _loading.Remove( settingType );
                        }
                    }
                }
            }
            return metadata;
        }

        private static NSettingsMetadata LoadMetadata( Type settingType )
        {
            var result = new NSettingsMetadata( settingType );
            result.Properties = new Dictionary<string, NSettingPropertyMetadata>();

            // Now aggregate the actual types that we are going to serialize.
            foreach( var p in result.SettingType.GetProperties() )
            {
                // Only load NSettings's specifically.
                if( p.PropertyType.IsSubclassOf( typeof( NSettingsBase ) ) )
                {
                    // Pre-load our metadata cache with all relative types.
                    GetSettingMetadata( p.PropertyType );
                }

                // Get the reference name.
                var attributes = p.GetCustomAttributes( typeof( NSettingAttribute ), true );
                // Only the first NSettingAttribute is consulted. Serialize set to false leaves the
                // property out.
                if( attributes.Length > 0 && ((NSettingAttribute)attributes[0]).Serialize )
                {
                    var attrib = (NSettingAttribute)attributes[0];
                    var metadata = new NSettingPropertyMetadata
                    {
                        Name = p.Name, 
                        Type = p.PropertyType, 
                        SerializeName = string.IsNullOrEmpty( attrib.SerializeName ) ? p.Name : attrib.SerializeName,
                        PropertyInfo = p
                    };
                    
                    // Dictionary.Add throws ArgumentException if two properties share a serialized
                    // name, including one from a class and one from an interface.
                    result.Properties.Add( metadata.SerializeName, metadata );
                }
            }

            // Properties declared on every implemented interface are collected too, using the same
            // attribute rules.
            foreach( var i in result.SettingType.GetInterfaces() )
            {
                foreach( var p in i.GetProperties() )
                {
                    // Get the reference name.
                    var attributes = p.GetCustomAttributes(typeof(NSettingAttribute), true);
                    if( attributes.Length > 0 && ((NSettingAttribute)attributes[0]).Serialize )
                    {
                        var attrib = (NSettingAttribute)attributes[0];
                        var metadata = new NSettingPropertyMetadata
                        {
                            Name = p.Name,
                            Type = p.PropertyType,
                            SerializeName = string.IsNullOrEmpty(attrib.SerializeName) ? p.Name : attrib.SerializeName,
                            PropertyInfo = p
                        };

                        result.Properties.Add(metadata.SerializeName, metadata);
                    }
                }
            }
            return result;
        }
    }
}
