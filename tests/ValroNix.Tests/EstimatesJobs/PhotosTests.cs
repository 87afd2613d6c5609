/*
 * Drives a signed-in phone through an estimate's photo screens and reads back the screen text.
 * Photos opens the photo list of the estimate named in Camry, and Take fills a row from the camera
 * and adds one stroke. Each test then saves, reopens and checks the picture by the colours its
 * line reports. Because every test starts from Photos, each check begins on the two-row list of
 * standard photos.
 */
using ValroNix.Tests.Device;
using Xunit;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>An estimate's photos: the list, a picture from the phone's camera, its mark-up, type and notes, and the saved photo listed again.</summary>
    [Collection("Device")]
    public class PhotosTests : EstimatesPhone
    {
        /// <summary>
        /// Tap command naming the estimate list row whose photos every test here uses.
        /// </summary>
        const string Camry = "tap 19 Toyota Camry | (50003) | Sunrise Motors | Taylor Brooks | $259.80 | P";
        /// <summary>
        /// Start of a picture's screen line. Tests append the colour list and the closing
        /// parenthesis, so one assertion checks the size and the marks together.
        /// </summary>
        const string Picture = "#imgPhoto DrawingImageView (picture 1080x1080: ";

        /// <summary>The Camry's photos, from the estimate list (its two standard photos still to take).</summary>
        IsolatedPhone Photos()
        {
            var phone = SignedIn();
            // Both standard photos are listed before anything is taken, which the later one-row
            // counts rely on.
            Assert.Contains("#photo_list StickyGridHeadersGridView (2 rows)\n      1. Vehicle front\n      2. VIN plate", phone.Run(Camry, "wait", "tap projectEstimatePhoto", "wait"));
            return phone;
        }

        /// <summary>Row N's photo taken with the camera (a plain grey picture), with one stroke on it.</summary>
        static string Take(IsolatedPhone phone, int row)
        {
            // A freshly taken picture shows only grey, so any other colour seen later comes from a
            // mark.
            Assert.Contains(Picture + "grey)", phone.Run("pick photo_list " + row, "wait", "tap preview", "wait"));
            // Returns the screen after the stroke; callers either assert on it or ignore it.
            return phone.Run("draw imgPhoto 100,100 200,150 300,300");
        }

        [Fact]
        public void AStandardPhoto_TakenMarkedUpAndSaved_IsListedAgainWithItsMarks()
        {
            using (var phone = Photos())
            {
                // One stroke adds yellow to the grey picture.
                Assert.Contains(Picture + "grey, yellow)", Take(phone, 1));
                // Each tool tap switches the mark type before the next point is drawn, giving
                // three more marks.
                phone.Run("tap ivDent", "draw imgPhoto 500,500", "tap ivHail", "draw imgPhoto 700,700", "tap ivScratch", "draw imgPhoto 800,300");
                Assert.Contains(Picture + "grey, green, red, blue, yellow)", phone.Send("show"));
                // Undo removes the green mark and leaves the other three colours.
                Assert.Contains(Picture + "grey, red, blue, yellow)", phone.Run("tap btnUndo"));

                // Leaving and reopening the photo list shows that the marks come from the saved
                // photo, not from the open editor.
                phone.Run("menu Save", "wait", "back", "wait", "tap projectEstimatePhoto", "wait");
                var screen = phone.Run("pick photo_list 1", "wait");
                // A saved photo's menu gains Delete.
                Assert.Contains("menu: Save | Notes | Delete", screen);
                Assert.Contains(Picture + "grey, red, blue, yellow)", screen);
            }
        }

        [Fact]
        public void ASavedPhotosTypeAndNote_AreSavedAndItMovesToItsTypesList()
        {
            using (var phone = Photos())
            {
                // Row 2 is the VIN plate photo, the one given a note and a type below.
                Take(phone, 2);
                phone.Run("menu Save", "wait", "pick photo_list 2", "wait", "menu Notes", "wait", "type NewNote Cracked plate cover", "menu Add note", "wait");
                // Choosing the third related-damage entry and saving moves the photo out of the
                // standard list, which drops to one row.
                var screen = phone.Run("pick spinnerRelatedDamage 3", "menu Save", "wait");
                Assert.Contains("(1 rows)\n      1. Vehicle front", screen);
                Assert.Contains("(1 rows)\n      1. VIN plate", phone.Run("menu Related Damage", "wait"));

                // Row 1 of the Related Damage list is the VIN plate photo, which reopens with its
                // spinner and then its note.
                Assert.Contains("#spinnerRelatedDamage Spinner \"Related Damage\"", phone.Run("pick photo_list 1", "wait"));
                Assert.Contains("| Cracked plate cover", phone.Run("menu Notes", "wait"));
            }
        }

        [Fact]
        public void ASavedPhoto_IsShownOnlyItsMarkUpToolsOff_AndDeletingAStandardPhotoClearsItsPicture()
        {
            using (var phone = Photos())
            {
                Take(phone, 1);
                // Drawing on the reopened saved photo must leave its marks as they were.
                var screen = phone.Run("menu Save", "wait", "pick photo_list 1", "wait", "draw imgPhoto 600,600 700,900");
                Assert.Contains(Picture + "grey, yellow)", screen);
                Assert.Contains("#ivStylus ImageView (disabled)", screen);
                // Undo is absent from a saved photo's screen, and the stylus is disabled.
                Assert.DoesNotContain("btnUndo", screen);

                // This screen is the reopened row after Delete; it is asserted only after the list
                // check below.
                screen = phone.Run("menu Delete", "wait", "pick photo_list 1", "wait");
                Assert.Contains("1. Vehicle front", phone.Run("back", "wait"));
                // After Delete the menu loses Delete and the preview is followed directly by the
                // stylus line, so no picture is left.
                Assert.Contains("menu: Save | Notes\n  #preview AspectRatioView\n  #ivStylus", screen);
            }
        }
    }
}
