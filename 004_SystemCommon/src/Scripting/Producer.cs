/*
 * Compiles a C# source file into an in-memory assembly and calls a method on it by name. The
 * file's first line is a header whose space-separated tokens name referenced assemblies (ref:) and
 * the entry point (invoke:). Compile returns both the assembly and the invoke string, which are
 * then passed to Invoke.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace System.Common.Scripting
{
	public class Producer
	{
        public Assembly Compile(string filename, out string methodInvoke)
        {
            Assembly assembly = null;

            methodInvoke = null;

            // An empty file returns a null assembly and leaves methodInvoke null.
            var content = File.ReadAllText(filename);
            if (!String.IsNullOrEmpty(content))
            {
                var option = new CompilerParameters();
                option.GenerateExecutable = false;
                option.GenerateInMemory = true;
                var references = GetReferenceAssemblies(content);
                foreach (var reference in references)
                {
                    option.ReferencedAssemblies.Add(reference);
                }

                methodInvoke = GetMethodInvoke(content);

                var provider = new CSharpCodeProvider();
                // The header line is compiled with the rest of the source, so it has to be valid
                // C#, such as a line comment.
                var result = provider.CompileAssemblyFromSource(option, content);
                provider.Dispose();
                if (result.Errors.HasErrors)
                {
                    // All errors are gathered into one exception message, one per line with its
                    // line and column.
                    var errorMessage = String.Empty;
                    foreach (CompilerError err in result.Errors)
                    {
                        errorMessage += String.Format("line: {0} column: {1} Message: {2}{3}", err.Line, err.Column, err.ErrorText, Environment.NewLine);
                    }
                    throw new Exception(errorMessage);
                }
                else
                {
                    assembly = result.CompiledAssembly;
                }
            }

            return assembly;
        }
        /// <summary>
        /// invokeMethod must have exactly three dot-separated parts (namespace, type and method, as
        /// in "Scripts.Job.Run"). Any other form, or a missing type or method, returns null, just
        /// as a method returning null does. A new instance is created with the parameterless
        /// constructor on every call.
        /// </summary>
        public object Invoke(Assembly assembly, String invokeMethod, Object[] parameters)
        {
            object returnValue = null;
            var splittedInvokeMethod = invokeMethod.Split(new[] { '.' });
            if (splittedInvokeMethod != null)
            {
                if (splittedInvokeMethod.Length == 3)
                {
                    var modules = assembly.GetModules();
                    if (modules.Length > 0)
                    {
                        var module = modules[0];
                        var type = module.GetType(splittedInvokeMethod[0] + "." + splittedInvokeMethod[1]);
                        if (type != null)
                        {
                            // Looks up the method by name alone, so an overloaded name throws
                            // AmbiguousMatchException.
                            var method = type.GetMethod(splittedInvokeMethod[2]);
                            if (method != null)
                            {
                                var instance = Activator.CreateInstance(type);
                                if (instance != null)
                                {
                                    returnValue = method.Invoke(instance, parameters);
                                }
                            }
                        }
                    }
                }
            }

            return returnValue;
        }

        private List<String> GetReferenceAssemblies(String scriptContent)
		{
			var lest = new List<String>();
			var stringReader = new StringReader(scriptContent);
			var line = stringReader.ReadLine();
			if (!String.IsNullOrEmpty(line))
			{
				// Leading and trailing slashes and then spaces are removed, so "//
				// ref:System.Xml.dll invoke:Scripts.Job.Run" yields the tokens
				// "ref:System.Xml.dll" and "invoke:Scripts.Job.Run".
				line = line.Trim('/');
				line = line.Trim();
				var sepSpace = line.Split(new[] { ' ' });
				if (sepSpace != null)
				{
					foreach (var item in sepSpace)
					{
						if (item.StartsWith("ref:"))
						{
							var assembly = item.Replace("ref:", "");
							assembly = assembly.Trim('"');
							assembly = assembly.Trim();
							lest.Add(assembly);
						}
					}
				}
			}

			return lest;
		}

        private String GetMethodInvoke(String scriptContent)
		{
			var value = String.Empty;
			var stringReader = new StringReader(scriptContent);
			var line = stringReader.ReadLine();
			if (!String.IsNullOrEmpty(line))
			{
				line = line.Trim('/');
				line = line.Trim();
				var sepSpace = line.Split(new[] { ' ' });
				if (sepSpace != null)
				{
					foreach (var item in sepSpace)
					{
						// If several invoke tokens appear, the last one wins.
						if (item.StartsWith("invoke:"))
						{
							var invoke = item.Replace("invoke:", "");
							invoke = invoke.Trim('"');
							invoke = invoke.Trim();
							value = invoke;
						}
					}
				}
			}

			return value;
		}
	}
}
