using AlriRex.WndMain.ViewModels;
using Xunit;

namespace AlriRex.Tests
{
    /// <summary>
    /// The image line of a welcome tip (its third line), read as WelcomeTipsItem reads it.
    /// </summary>
    public class MarkdownTests
    {
        [Theory]
        [InlineData("docs/Welcome/tip 1.png Width=400 Height=300", 400, 300)]
        [InlineData("docs/Welcome/tip 1.png Width=400", 400, 0)]
        public void SizeAttributesAreReadAndRemovedLeavingTheFileName(string line, int width, int height)
        {
            Assert.Equal(width, Markdown.ParseImageSizeAttrib(line, "Width"));
            Assert.Equal(height, Markdown.ParseImageSizeAttrib(line, "Height"));
            Assert.Equal("docs/Welcome/tip 1.png", Markdown.RemoveAttrib(Markdown.RemoveAttrib(line, "Width"), "Height"));
        }
    }
}
