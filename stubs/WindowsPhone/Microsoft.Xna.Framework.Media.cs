// Stand-in for XNA's Microsoft.Xna.Framework.Media.MediaLibrary on the phone: saving a picture to the
// phone's Saved Pictures, here a folder beside the app's isolated store.
using System;
using System.IO;
using Windows.Storage;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Picture
    {
        internal Picture(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public sealed class MediaLibrary : IDisposable
    {
        internal static string SavedPicturesFolder => Path.GetFullPath(Path.Combine(ApplicationData.Current.LocalFolder.Path, "..", "SavedPictures"));

        public Picture SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(SavedPicturesFolder);
            using (FileStream file = File.Create(Path.Combine(SavedPicturesFolder, Path.GetFileName(name))))
                source.CopyTo(file);
            return new Picture(name);
        }

        public void Dispose()
        {
        }
    }
}
