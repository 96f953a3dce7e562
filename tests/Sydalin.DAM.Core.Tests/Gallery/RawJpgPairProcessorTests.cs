/*
 * Tests RawJpgPairProcessor, which pairs a RAW file with a JPEG of the same shot, and the gallery
 * filter that uses those pairs. Every test builds its image models in its own GalleryFolder, calls
 * TryPair on each model, and then reads each model's RawJpgType and the bound image on the other
 * side. Further tests cover the pairing rules (same base name, a JPEG extension, capture times at
 * most five seconds apart) and how pairs break up through TryUnpair, Forget, or pairing an image
 * in another processor.
 */
using System;
using System.Linq;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Filtering.ImagesFilters;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Infrastructure.Enums;
using Xunit;

namespace Sydalin.DAM.Tests.Gallery
{
    /// <summary>
    /// Each test builds fresh processors and folders, so no pairing state is shared between tests.
    /// </summary>
    public class RawJpgPairProcessorTests
    {
        private static readonly DateTime Noon = new DateTime(2024, 5, 1, 12, 0, 0);

        [Fact]
        public void RawAndJpegOfOneShotArePairedAndTheGalleryShowsEitherSide()
        {
            using (var gallery = new GalleryFolder())
            {
                var raw = gallery.Add("IMG_0001.CR2", Noon);
                // The JPEG name differs from the RAW name only in letter case and is one second
                // later, and the test expects them to pair. So base names are compared without
                // regard to case.
                var jpg = gallery.Add("img_0001.JPG", Noon.AddSeconds(1));
                // IMG_0002 has no JPEG with the same name, so it should stay Simple.
                var other = gallery.Add("IMG_0002.NEF", Noon);
                var processor = new RawJpgPairProcessor();

                processor.TryPair(raw);
                processor.TryPair(other);
                // The unrelated NEF is offered between the two sides of the pair, which shows that
                // an image with no partner doesn't disturb pairing.
                processor.TryPair(jpg);

                Assert.Equal(RawJpgType.Raw, raw.RawJpgType);
                Assert.Equal(RawJpgType.JpgWithRaw, jpg.RawJpgType);
                Assert.Equal(RawJpgType.Simple, other.RawJpgType);
                // The lookup works from either side. Asking the JPEG for its Raw side returns the
                // CR2, and asking the CR2 for its JpgWithRaw side returns the JPEG.
                Assert.True(processor.TryGetBoundImage(jpg, RawJpgType.Raw, out var boundRaw));
                Assert.Same(raw, boundRaw);
                Assert.True(processor.TryGetBoundImage(raw, RawJpgType.JpgWithRaw, out var boundJpg));
                Assert.Same(jpg, boundJpg);

                var filter = new CatalogNodeImagesMultiFilter(gallery.Settings, "node");
                var all = new[] { raw, jpg, other };
                filter.SetRawJpgFilterSettings(RawJpgPairDisplayOptions.RawOnly);
                // The ids are raw 1, jpg 2 and other 3. RawOnly drops the paired JPEG, giving ids
                // 1 and 3, and keeps the unpaired NEF because Simple images pass every option.
                Assert.Equal(new[] { raw, other }, filter.FilterImages(all).OrderBy(x => x.Id));
                filter.SetRawJpgFilterSettings(RawJpgPairDisplayOptions.JpgOnly);
                // JpgOnly drops the paired RAW instead, giving ids 2 and 3.
                Assert.Equal(new[] { jpg, other }, filter.FilterImages(all).OrderBy(x => x.Id));
                filter.SetRawJpgFilterSettings(RawJpgPairDisplayOptions.ShowAll);
                Assert.Equal(3, filter.FilterImages(all).Count);
            }
        }

        [Theory]
        [InlineData("a.NEF", "a.jpeg", 5, true)]
        [InlineData("a.NEF", "a.jpg", -5, true)]
        [InlineData("a.NEF", "a.jpg", 6, false)]
        [InlineData("a.NEF", "b.jpg", 0, false)]
        [InlineData("a.NEF", "a.png", 0, false)]
        public void PairsOnlySameNameJpegsTakenWithinFiveSeconds(string rawName, string jpgName, int secondsApart, bool paired)
        {
            using (var gallery = new GalleryFolder())
            {
                var raw = gallery.Add(rawName, Noon);
                var jpg = gallery.Add(jpgName, Noon.AddSeconds(secondsApart));
                var processor = new RawJpgPairProcessor();

                // The JPEG is offered before the RAW, the reverse of the other tests, so pairing
                // doesn't depend on which side arrives first.
                processor.TryPair(jpg);
                processor.TryPair(raw);

                Assert.Equal(paired ? RawJpgType.Raw : RawJpgType.Simple, raw.RawJpgType);
                Assert.Equal(paired ? RawJpgType.JpgWithRaw : RawJpgType.Simple, jpg.RawJpgType);
            }
        }

        [Fact]
        public void UnpairingOrForgettingOneSideFreesTheOther()
        {
            using (var gallery = new GalleryFolder())
            {
                var raw = gallery.Add("a.CR2", Noon);
                var jpg = gallery.Add("a.jpg", Noon);
                var processor = new RawJpgPairProcessor();
                processor.TryPair(raw);
                processor.TryPair(jpg);

                // Unpairing from the JPEG side resets both images to Simple and removes the
                // binding in both directions.
                processor.TryUnpair(jpg);
                Assert.Equal(RawJpgType.Simple, raw.RawJpgType);
                Assert.Equal(RawJpgType.Simple, jpg.RawJpgType);
                Assert.False(processor.TryGetBoundImage(raw, RawJpgType.JpgWithRaw, out _));

                // The processor still knows the RAW after the unpair, so offering the JPEG again
                // pairs them once more.
                processor.TryPair(jpg);
                Assert.Equal(RawJpgType.JpgWithRaw, jpg.RawJpgType);
                // Forgetting the RAW drops it from the processor and releases its partner, so the
                // JPEG goes back to Simple with nothing bound to it.
                processor.Forget(raw);
                Assert.Equal(RawJpgType.Simple, jpg.RawJpgType);
                Assert.False(processor.TryGetBoundImage(jpg, RawJpgType.Raw, out _));
            }
        }

        [Fact]
        public void ASecondImageOfTheSameNameLeavingKeepsTheFirstReadyToPair()
        {
            using (var gallery = new GalleryFolder())
            {
                var jpg = gallery.Add("a.jpg", Noon);
                // A second model with the same file name. Its Add overwrites the same file, but
                // the model and its Id are new.
                var sameName = gallery.Add("a.jpg", Noon);
                var processor = new RawJpgPairProcessor();
                processor.TryPair(jpg);
                processor.TryPair(sameName);

                // Removing the duplicate mustn't take the first "a.jpg" out of the processor. The
                // CR2 that arrives afterwards still finds it and pairs with it.
                processor.Forget(sameName);
                processor.TryPair(gallery.Add("a.CR2", Noon));

                Assert.Equal(RawJpgType.JpgWithRaw, jpg.RawJpgType);
            }
        }

        [Fact]
        public void AnImageMovedToAnotherFolderLeavesItsOldPair()
        {
            using (var gallery = new GalleryFolder())
            {
                var raw = gallery.Add("a.CR2", Noon);
                var jpg = gallery.Add("a.jpg", Noon);
                var first = new RawJpgPairProcessor();
                var second = new RawJpgPairProcessor();
                first.TryPair(raw);
                first.TryPair(jpg);

                // Offering the JPEG to a second processor moves it there. The image's
                // RawJpgPairProcessor now points at the new processor, and the pair in the first
                // processor is broken on both sides.
                second.TryPair(jpg);

                Assert.Same(second, jpg.RawJpgPairProcessor);
                Assert.Equal(RawJpgType.Simple, raw.RawJpgType);
                Assert.Equal(RawJpgType.Simple, jpg.RawJpgType);
            }
        }
    }
}
