/*
 * Builds one instance of every concrete class assignable to T found in the executing assembly and
 * in the assemblies reported by ModManager, using each class's parameterless constructor. The
 * executing assembly is scanned first, so its instances come first in the result. Failures are
 * logged and skipped one class or one assembly at a time. Only an error outside those inner guards
 * makes the method return null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

public static class TypeLoader
{
	public static List<T> GetTypes<T>()
	{
		try
		{
			List<T> objs = new List<T>();
			Type baseType = typeof(T);
			List<Assembly> loadedAssemblies = ModManager.GetLoadedAssemblies();
			loadedAssemblies.Insert(0, Assembly.GetExecutingAssembly());
			for (int i = 0; i < loadedAssemblies.Count; i++)
			{
				Assembly assem = loadedAssemblies[i];
				try
				{
					Type[] types = assem.GetTypes();
					for (int j = 0; j < types.Length; j++)
					{
						Type candidateType = types[j];
						// Interfaces, abstract classes and value types are excluded. T itself
						// qualifies when it is a concrete class.
						if (candidateType.IsClass && !candidateType.IsAbstract && baseType.IsAssignableFrom(candidateType))
						{
							try
							{
                                // An empty type array with this overload matches only a public
                                // instance constructor taking no arguments, so a class with only
                                // non-public constructors is skipped with a warning.
                                ConstructorInfo constructor = candidateType.GetConstructor(new Type[0]);
                                if (constructor != null)
								{
									object instance = constructor.Invoke(new object[0]);
									objs.Add((T)instance);
								}
								else
								{
									Log.Warning(string.Concat("Class ", candidateType.FullName, " does not contain a parameterless constructor, skipping"));
								}
							}
							catch (Exception exception)
							{
								// An exception thrown inside a constructor arrives here and skips
								// just that class.
								Log.Error(string.Concat("Could not load class \"", candidateType.FullName, "\""));
								Log.Exception(exception);
							}
						}
					}
				}
				catch (ReflectionTypeLoadException reflectionTypeLoadException)
				{
					// GetTypes threw because some types failed to load, so no instances are taken
					// from this assembly. The partial Types array, where entries that failed are
					// null, is printed numbered from 1.
					Log.Error(string.Concat("Error registering class from assembly ", assem.FullName, " (", assem.Location, ")"));
					Log.Exception(reflectionTypeLoadException);
                    System.Console.WriteLine();
					System.Console.WriteLine("Successfully loaded Types:");
					int entryNumber = 1;
					Type[] loadedTypes = reflectionTypeLoadException.Types;
					for (int j = 0; j < loadedTypes.Length; j++)
					{
						Type loadedType = loadedTypes[j];
                        System.Console.WriteLine(string.Concat(new object[] { entryNumber++, ". ", loadedType == null ? "NULL" : loadedType.FullName }));
					}
                    System.Console.WriteLine();
					System.Console.WriteLine("Exceptions:");
					entryNumber = 1;
					Exception[] loaderExceptions = reflectionTypeLoadException.LoaderExceptions;
					for (int j = 0; j < loaderExceptions.Length; j++)
					{
						Exception loaderException = loaderExceptions[j];
						if (loaderException == null)
						{
                            System.Console.WriteLine(string.Concat(new object[] { entryNumber++, ". NULL" }));
						}
						else
						{
                            System.Console.WriteLine(string.Concat(new object[] { entryNumber++, ". ", loaderException.Message }));
						}
					}
                    System.Console.WriteLine();
				}
				catch (Exception assemblyException)
				{
					Log.Error(string.Concat("Error registering classes from assembly ", assem.Location));
					Log.Exception(assemblyException);
				}
			}
			return objs;
		}
		catch (Exception exception)
		{
			Log.Error("Error registering classes");
			Log.Exception(exception);
		}
		// Reached only after the outer catch, so callers must handle a null list.
		return null;
	}
}
