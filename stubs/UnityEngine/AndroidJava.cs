// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject): the device's
// java.util.Locale, answered from this machine's culture; no other Java class is reachable.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly string className;
        readonly object value;

        /// <summary>
        /// The arguments are ignored and no Java object is made, so Call on an object built here
        /// throws even for a Locale; Unity passes them to the Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        AndroidJavaObject(string className, object value) { this.className = className; this.value = value; }

        public T Call<T>(string methodName, params object[] args)
        {
            if (className == "java.util.Locale" && value is CultureInfo culture)
            {
                if (methodName == "getCountry") return (T)(object)(culture.IsNeutralCulture || culture.Name == "" ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName);
                if (methodName == "getLanguage") return (T)(object)culture.TwoLetterISOLanguageName;
            }
            throw new AndroidJavaException("No method " + methodName + " on " + className);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "java.util.Locale" && methodName == "getDefault")
                return (T)(object)new AndroidJavaObject(className, CultureInfo.CurrentCulture);
            throw new AndroidJavaException("No static method " + methodName + " on " + className);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }
}
