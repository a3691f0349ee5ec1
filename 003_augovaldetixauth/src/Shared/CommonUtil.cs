namespace au.gov.aldetix.auth.Shared
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;

    using au.gov.aldetix.auth.Exceptions;

    using Common.Logging;

    /// <summary>
    /// Utility class to provide useful methods for a common routine.
    /// </summary>
    internal static class CommonUtil
    {
        /// <summary>
        /// Provides name of the method that is currently executing.
        /// </summary>
        /// 
        /// <returns>
        /// Name of the method (with parameter type list) that is currently 
        /// executing.
        /// </returns>
        public static string MethodName()
        {
            // Frames run from this method outward to the outermost caller, so the first frame that
            // passes the tests below is the nearest caller.
            StackTrace st = new StackTrace();
            MethodBase method = null;
            string result = "Unknown method";

            // find first method that is different from __any__ method of CommonUtil
            foreach (StackFrame frame in st.GetFrames())
            {
                method = frame.GetMethod();

                // Names starting with "<" belong to compiler-generated methods such as lambdas and
                // iterator bodies, so those frames are passed over.
                if (!method.Name.StartsWith("<", StringComparison.Ordinal))
                {
                    string namespaceString = method.DeclaringType.FullName;

                    // "Tracer" also matches TracerM and TracerS, so the tracing classes are
                    // skipped too. If no frame matches, the loop ends holding the outermost
                    // frame's method.
                    if (namespaceString.Contains("au.gov.aldetix") 
                        && !namespaceString.Contains("CommonUtil")
                        && !namespaceString.Contains("Tracer"))
                    {
                        break;
                    }
                }
            }

            // acquire parameter type list
            string parameterlist = string.Empty;

            if (method != null)
            {
                MethodInfo methodInfo = method as MethodInfo;

                if (methodInfo != null)
                {
                    // type and class name
                    string classnamespace = method.DeclaringType.FullName;

                    // get method name
                    result = methodInfo.ToString();

                    // split to remove "Void|Int32.." part
                    string[] method_split = result.Split(new[] { ' ' });

                    // Keeps only the return type before the first space, e.g. "Void Foo(Int32)"
                    // becomes "Void" plus the full type name, the method name and "()".
                    result = method_split[0] + ' ' + classnamespace + '.'
                             + method.Name + "()";
                }
                else
                {
                    ConstructorInfo constructor = method as ConstructorInfo;

                    if (constructor != null)
                    {
                        result = constructor.DeclaringType + "()";
                    }
                }

                ParameterInfo[] infos = method.GetParameters();

                foreach (ParameterInfo p in infos)
                {
                    parameterlist = parameterlist + p + ", ";
                }

                // remove the last ", "
                if (infos.Length > 0)
                {
                    // Drops the trailing ", ". Each parameter reads as type and name, and the list
                    // later fills the "()" with the namespace prefix removed, e.g. "Void
                    // Shared.Foo.Bar(System.String text)".
                    parameterlist = parameterlist.Substring(0, parameterlist.Length - 2);
                }
            }
                        
            // replace "(...)" by new parameter list
            result = Regex.Replace(result, @"\(.*?\)", "(" + parameterlist + ")");

            // remove namespace
            result = Regex.Replace(result, @"au\.gov\.aldetix\.auth\.", string.Empty);

            // done;
            return result;
        }

        /// <summary>
        /// Returns a <see cref="Type"/> instance represented by the specified string.
        /// </summary>
        /// <param name="typename">Type name of the class.</param>
        /// <param name="defaultClassname">Default type name of the class.</param>
        /// <param name="defaultAssemblyname">Name of the assembly file in which assembly resides.</param>
        /// 
        /// <returns>
        /// If an error occurs while loading the assembly or its dependencies, an exception is thrown.        
        /// </returns>
        public static Type GetClassObject(string typename, string defaultClassname, string defaultAssemblyname)
        {            
            if (string.IsNullOrEmpty(typename))
            {
                typename = defaultClassname;
            }

            // Expects "Class, Assembly[, more]" and only the first two parts count, e.g. "A.B.C,
            // Lib, Culture=neutral" gives class "A.B.C" and assembly "Lib". The class part is not
            // trimmed; the assembly part is.
            string[] typeDetailsArray = typename.Split(',');

            string classname = typeDetailsArray[0];

            if (string.IsNullOrEmpty(classname))
            {
                classname = defaultClassname;
            }

            string assemblyname = (typeDetailsArray.Length > 1) ? typeDetailsArray[1].Trim() : string.Empty;

            if (string.IsNullOrEmpty(assemblyname))
            {
                assemblyname = defaultAssemblyname;
            }

            // Throws if the assembly cannot be found. A class name missing from a loaded assembly
            // returns null instead.
            Assembly assem = Assembly.Load(assemblyname);

            if (assem != null)
            {
                return assem.GetType(classname);
            }

            return null;
        }
    }
}
