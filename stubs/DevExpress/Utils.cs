// Stand-in for DevExpress.Utils (image collections, DefaultBoolean, native structures), which no registry serves.
// Written from the callers in CyvaTra only. Images are looked up by file name next to the program or taken as given.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }

    /// <summary>Where an image comes from.</summary>
    public abstract class ImageLocator
    {
        internal abstract Image GetImage();
    }

    /// <summary>An image given directly, or an image file looked up by name in the program's folder.</summary>
    public class LocalImageLocator : ImageLocator
    {
        private readonly string name;
        private Image image;
        private bool looked;

        public LocalImageLocator(string name) { this.name = name; }
        public LocalImageLocator(string name, Image image) { this.name = name; this.image = image; looked = image != null; }

        internal override Image GetImage()
        {
            if (!looked)
            {
                looked = true;
                try
                {
                    string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name ?? string.Empty);
                    if (File.Exists(path)) image = Image.FromFile(path);
                }
                catch (Exception) { image = null; }
            }
            return image;
        }
    }

    public class DPIAwareImage
    {
        public DPIAwareImage(ImageLocator locator, int dpi) { Locator = locator; Dpi = dpi; }
        internal ImageLocator Locator { get; private set; }
        internal int Dpi { get; private set; }
    }

    public class DefaultImage
    {
        public DefaultImage(ImageLocator locator, DPIAwareImage[] dpiImages) { Locator = locator; DpiImages = dpiImages; }
        internal ImageLocator Locator { get; private set; }
        internal DPIAwareImage[] DpiImages { get; private set; }
        internal Image GetImage() { return Locator == null ? null : Locator.GetImage(); }
    }

    public class DPIAwareImageCollectionImages
    {
        internal readonly List<DefaultImage> Items = new List<DefaultImage>();
        public void Add(DefaultImage image) { Items.Add(image); }
        public void AddRange(DefaultImage[] images) { Items.AddRange(images); }
        public int Count { get { return Items.Count; } }
    }

    /// <summary>The serialized images of a designer's image collection; the stand-in keeps none.</summary>
    [Serializable]
    public class DPIAwareImageCollectionStreamer
    {
    }

    public class DPIAwareImageCollection : Component, ISupportInitialize
    {
        public DPIAwareImageCollection() { Images = new DPIAwareImageCollectionImages(); ImageSize = new Size(16, 16); }
        public DPIAwareImageCollection(IContainer container) : this() { if (container != null) container.Add(this); }

        public DPIAwareImageCollectionImages Images { get; private set; }
        public Size ImageSize { get; set; }
        public DPIAwareImageCollectionStreamer Stream { get; set; }

        /// <summary>The image at a position, scaled to ImageSize, or null.</summary>
        internal Image GetImage(int index)
        {
            if (index < 0 || index >= Images.Count) return null;
            Image image = Images.Items[index].GetImage();
            if (image == null) return null;
            try { return new Bitmap(image, ImageSize); }
            catch (Exception) { return image; }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
    }

    public class AppearanceObject
    {
        public AppearanceObject() { Options = new AppearanceOptions(); }
        public AppearanceOptions Options { get; private set; }
    }
}

namespace DevExpress.Utils.Drawing.Helpers
{
    public static class NativeMethods
    {
        /// <summary>The Win32 COPYDATASTRUCT a WM_COPYDATA message points to.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
    }
}
