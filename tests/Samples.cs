using System.IO;

namespace Tests
{
    static class Samples
    {
        public static string File(string text)
        {
            var path = Path.GetTempFileName();
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        public static string Word()
        {
            return File("Монгол хэл бол манай бахархал.\nБид 2025 онд шинэ ном уншсан.\n");
        }
    }
}
