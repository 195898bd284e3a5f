// Stand-in for the MelonLoader mod loader, which can't be had here: only the members that the mod
// and the example call. Log lines go to the console.
using System;

namespace MelonLoader
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonInfoAttribute : Attribute
    {
        public Type SystemType { get; }
        public string Name { get; }

        public MelonInfoAttribute(Type type, string name, string version, string author)
        {
            SystemType = type;
            Name = name;
        }
    }

    public abstract class MelonMod
    {
        public MelonLogger.Instance LoggerInstance { get; } = new MelonLogger.Instance();

        public virtual void OnInitializeMelon()
        {
        }

        public virtual void OnApplicationStart()
        {
        }
    }

    public static class MelonLogger
    {
        public static void Msg(string txt)
        {
            Console.WriteLine(txt);
        }

        public static void Warning(string txt)
        {
            Console.WriteLine("Warning: " + txt);
        }

        public class Instance
        {
            public void Msg(string txt)
            {
                MelonLogger.Msg(txt);
            }
        }
    }
}
