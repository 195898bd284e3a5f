// Stand-in for the Unity engine, which can't be had here: only the members that the mod and the
// game stand-in call. An asset bundle is a folder: each .png in it loads as a Sprite named after
// the file, any other file as a plain Object.
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Sprite : Object
    {
    }

    public class AssetBundle
    {
        private readonly string path;

        private AssetBundle(string path)
        {
            this.path = path;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return Directory.Exists(path) ? new AssetBundle(path) : null;
        }

        public Object[] LoadAllAssets()
        {
            return Directory.GetFiles(path).OrderBy(file => file).Select(file =>
                Path.GetExtension(file) == ".png"
                    ? new Sprite { name = Path.GetFileNameWithoutExtension(file) }
                    : new Object { name = Path.GetFileNameWithoutExtension(file) }).ToArray();
        }
    }

    public static class Application
    {
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Data");
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }
}
