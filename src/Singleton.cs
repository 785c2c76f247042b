/*
 * Gives one shared instance per T, created the first time Get is called.
 */
using System;

/// <summary>
/// 单例泛型类 - 其它类可以直接继承它变为单例类
/// </summary>
public class Singleton<T> where T : new()
{
    /// <summary>
    /// 获取单例
    /// </summary>
    public static T Get()
    {
        return SingletonCreator.instance;
    }
    class SingletonCreator
    {
        /// <summary>
        /// The explicit static constructor defers creating the instance until its first access.
        /// </summary>
        static SingletonCreator() { }
        internal static readonly T instance = Activator.CreateInstance<T>();
    }
}
