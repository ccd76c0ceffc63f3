/*
 * Reads the test assembly's embedded files by manifest name, and reads entries of a compiled
 * resource set through an EmbeddedResources instance. The second fact checks the message raised
 * for an unknown name.
 */
using System;
using System.Drawing;
using System.Reflection;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class ResourcesTests
    {
        private static readonly Assembly _assembly = typeof(ResourcesTests).Assembly;

        [Fact]
        public void J50_EmbeddedResources_ReadsManifestResourcesAndTheCallersResourceSet()
        {
            // A manifest name is the full dotted name of the embedded file, prefixed with the
            // namespace and folder.
            Assert.Equal("Hello from an embedded file.", EmbeddedResources.GetString("Renlerio.Core.Utility.Tests.Resources.Hello.txt", _assembly));

            using (var picture = EmbeddedResources.GetImage("Renlerio.Core.Utility.Tests.Resources.Picture.bmp", _assembly))
            {
                Assert.Equal(new Size(3, 2), picture.Size);
                Assert.Equal(Color.FromArgb(255, 0, 255, 0).ToArgb(), picture.GetPixel(1, 0).ToArgb());
            }

            // The using block disposes the instance, and each typed getter reads a named entry
            // from the same resource set.
            using (var resources = new EmbeddedResources("Renlerio.Core.Utility.Tests.Resources.TestResources", _assembly))
            {
                Assert.Equal("Hello, resources", resources.String("Greeting"));
                using (var image = resources.Image("Picture"))
                {
                    Assert.Equal(Color.FromArgb(255, 255, 0, 255).ToArgb(), image.GetPixel(2, 1).ToArgb());
                }
                using (var icon = resources.Icon("AppIcon"))
                {
                    Assert.Equal(new Size(16, 16), icon.Size);
                }
                Assert.Equal(new byte[] { 1, 2, 3, 0, 255 }, resources.Binary("Data"));
            }
        }

        [Fact]
        public void J50_EmbeddedResources_UnknownNameRaisesWithTheExistingNames()
        {
            // The thrown type is exactly Exception. Its message lists both the requested name and
            // the names that do exist.
            var error = Assert.Throws<Exception>(() => EmbeddedResources.GetString("No.Such.Resource", _assembly));

            Assert.Contains("No.Such.Resource", error.Message);
            Assert.Contains("Renlerio.Core.Utility.Tests.Resources.Hello.txt", error.Message);
        }
    }
}
