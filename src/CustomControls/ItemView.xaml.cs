/*
 * Shows a question's text in a centred, word-wrapping label by making the given QuestionData the
 * view's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydeVex.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemView : ContentView
    {
        private QuestionData questionData;
        private int i;

        public ItemView(QuestionData _objData)
        {
            i = 0;
            questionData = _objData;

            InitializeComponent();

            string text = _objData.Text;

            foreach (char item in text)
            {
                i = i + 1;
            }


            questionData.Text = _objData.Text;

            BindingContext = questionData;

        
        }
    }

    /// <summary>
    /// A plain holder without change notification, so changing Text after binding does not refresh
    /// the label.
    /// </summary>
    public class QuestionData
    {

        public string Text { get; set; }

    }
}
