using AI.Strings;
using System;
using System.Reflection;
using ReflectionAssembly = System.Reflection.Assembly; // Assembly

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// Dynamic way to create a matching namespace object when attempting to pair a device type from a generated driver; prefixed with enum name. 
    /// </summary>
    public class PlatformPair
    {
        private string _key;
        private string _object;

        /// <summary>
        /// Key for creating a matching object for the namespace pair.
        /// </summary>
        public PlatformPair(string key, string objectName)
        {            
            Key = key;
            Object = objectName;
        }

        /// <summary>
		/// Access the key known for combining a dynamic object.
		/// </summary>
		public string Key { get => _key; set => _key = value; }

        /// <summary>
		/// Access the object known for combining a dynamic object.
		/// </summary>
		public string Object { get => _object; set => _object = value; }

		#region Private

        /// <summary>
		/// This will create a dynamic object from a dynamic formed interface; allows the same input for the creation.
		/// </summary>
		/// <param name="domain">Name of the driver to dynamically create by calling a bool method from the Enum and the subsequent driver.</param>
		/// <param name="owner">Platform holding the control systems for creating a class specification.</param>
		/// <param name="device">Device requiring a domain match and paired creation.</param>
		/// <param name="testing">Whether the current platform is under test mode.</param>
        public static object CreatePairedObject(string domain, CPLLCSDKPlatform owner, BaseClass.SOLNOTECBaseDevice device, bool testing = false)
        {
            // The type name is built from a fixed namespace plus the domain, so the domain must
            // match a class suffix exactly, with the same case.
            string extensionType = "SOLNOTEC.SDK.Extensions.CPLLCSDKPaired" + domain;
            // Type.GetType with a name that is not assembly-qualified only searches the calling
            // assembly and mscorlib, so the loop below is the fallback for other loaded
            // assemblies.
            Type type = Type.GetType(extensionType);

            if (type != null)
            {
                // The paired type needs a constructor taking (platform, device, bool); a missing
                // one throws here rather than returning null.
                return Activator.CreateInstance(type, new object[] { owner, device, testing });
            }

            // Returns the first loaded assembly that defines the type; if several do, load order
            // decides which one wins.
            foreach (ReflectionAssembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(extensionType);

                if (type != null)
                    break;
            }

            // Null tells the caller that no paired type exists for this domain.
            if (type == null) return null;
            return Activator.CreateInstance(type, new object[] { owner, device, testing });
        }

        #endregion
    }
}
