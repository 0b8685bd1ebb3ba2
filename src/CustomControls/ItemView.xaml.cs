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

        public ItemView(QuestionData _objData)
        {
            questionData = _objData;

            InitializeComponent();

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
