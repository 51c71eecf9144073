/*
 * A horizontal picker of three round face images whose selection is held in Score as 1, 2, 3 or
 * null. Tapping a face selects its value, and tapping the face that is already selected clears it.
 * Every Score assignment, whether from a tap or from code, repaints the borders so that only the
 * chosen face is outlined.
 */
namespace LanreRia.Shared.CustomViews
{
    using Xamarin.Forms;
    using ImageCircle.Forms.Plugin.Abstractions;
    class CRating : StackLayout
    {
        public string EvaCode { get; set; }
        private int? _Score;
        public int? Score
        {
            get { return _Score; }
            set
            {
                _Score = value;
                // All borders are reset to white first so a previous selection never stays
                // outlined; a value other than 1, 2 or 3 leaves all three white.
                sad.BorderColor = normal.BorderColor = smile.BorderColor = Color.White;
                if (_Score == 1)
                {
                    sad.BorderColor = this.SelectedColor;
                }
                if (_Score == 2)
                {
                    normal.BorderColor = this.SelectedColor;
                }
                if (_Score == 3)
                {
                    smile.BorderColor = this.SelectedColor;
                }
            }
        }
        private Color SelectedColor = Color.Blue;
        private CircleImage sad;
        private CircleImage normal;
        private CircleImage smile;
        public CRating()
        {
            
            this.TranslationX = 2;
            // ClassId holds the score this face stands for and is parsed back to an int in the tap
            // handler, so it must stay a numeric string.
            this.sad = new CircleImage() { Source = "sad.png", Aspect = Aspect.AspectFill, BorderColor = Color.White, HeightRequest = 30, WidthRequest = 30, HorizontalOptions = LayoutOptions.Center, ClassId="1",BorderThickness=5};
            this.normal = new CircleImage() { Source = "normal.png", Aspect = Aspect.AspectFill, BorderColor = Color.White, HeightRequest = 30, WidthRequest = 30, HorizontalOptions = LayoutOptions.Center, ClassId = "2", BorderThickness = 5 };
            this.smile = new CircleImage() { Source = "smile.png", Aspect = Aspect.AspectFill, BorderColor = Color.White, HeightRequest = 30, WidthRequest = 30, HorizontalOptions = LayoutOptions.Center, ClassId = "3", BorderThickness = 5 };
            TapGestureRecognizer tapped = new TapGestureRecognizer() { TappedCallback = delegate(Xamarin.Forms.View v, object o)
            {
                sad.BorderColor = normal.BorderColor = smile.BorderColor = Color.White;
                int scoreVal = int.Parse((v as CircleImage).ClassId);
                // Comparing against the current Score turns a second tap on the same face into a
                // toggle back to null.
                if (Score != scoreVal)
                {
                    Score = scoreVal;
                    (v as CircleImage).BorderColor = Color.Blue;
                }
                else
                {
                    Score = null;
                }
            }, NumberOfTapsRequired = 1 };

            normal.GestureRecognizers.Add(tapped);
            sad.GestureRecognizers.Add(tapped);
            smile.GestureRecognizers.Add(tapped);
            this.Orientation = StackOrientation.Horizontal;
            this.Children.Add(sad);
            this.Children.Add(normal);
            this.Children.Add(smile);
            this.Spacing = 6;
            // Three faces 30 wide plus two gaps of 6 take 102, which fits inside this width.
            this.WidthRequest = 105;
            this.HeightRequest = 34;
        }


    }
}
