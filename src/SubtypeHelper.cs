/*
 * Finds, via reflection, every class deriving from a given type inside the game's main script
 * assembly. The assembly list is gathered and filtered once, on the first call, and kept in a
 * static field for later calls.
 */
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Linq;
using UnityEngine;

public class SubTypeHelper : MonoBehaviour
{
    /// <summary>
    /// Stays null until the first GetAllSubTypes call, after which it holds only the matching
    /// assemblies loaded at that moment.
    /// </summary>
    private static Assembly[] mCachedAssemblies = null;



    public static Type[] GetAllSubTypes(Type ParentType)
    {
        List<Type> types = new List<Type>();
        if (mCachedAssemblies == null)
        {
            mCachedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            List<Assembly> assmemblyList = new List<Assembly>();
            for (int i = 0; i < mCachedAssemblies.Length; i++)
            {
                // The trailing comma matches the exact simple name, so assemblies such as
                // Assembly-CSharp-firstpass are excluded.
                if (mCachedAssemblies[i].FullName.StartsWith("Assembly-CSharp,"))
                {
                    try
                    {
                        assmemblyList.Add(mCachedAssemblies[i]);
                    }
                    catch (Exception ex)
                    {
                        Debug.Log(mCachedAssemblies[i].FullName + "\n" + ex.Message + ex.StackTrace.Replace("\n\n", "\n"));
                    }
                }
            }
            mCachedAssemblies = assmemblyList.ToArray();
        }

        for (int i = 0; i < mCachedAssemblies.Length; i++)
        {
            Type[] allTypes = new Type[0];
            try
            {
                // If any type fails to load, the whole assembly is skipped rather than using its
                // partial result.
                allTypes = mCachedAssemblies[i].GetTypes();
            }
            catch (ReflectionTypeLoadException rex)
            {
                Debug.LogError("Could not load types from assembly \"" + mCachedAssemblies[i] + "\"\n" + rex.Message + "\n" + rex.StackTrace);
                continue;
            }
            for (int j = 0; j < allTypes.Length; ++j)
            {
                // IsSubclassOf includes indirect subclasses but excludes ParentType itself, and it
                // returns false for types that only implement an interface.
                if (allTypes[j] != null && allTypes[j].IsSubclassOf(ParentType))
                {
                    types.Add(allTypes[j]);
                }
            }
        }

        return types.ToArray();
    }
}
