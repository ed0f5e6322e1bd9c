/*
 * Shows a Problem's detail text in a window. Whenever the DataContext changes to a Problem, its
 * detail becomes one paragraph in a new FlowDocument; a null or empty detail sets the title to "No
 * Details!" instead.
 */
namespace ProblemsPageWPFUI.Dialogs
{
    using System.Windows;
    using System.Windows.Documents;
    using ProblemsPageWPFUI.Classes;

    /// <summary>
    /// Interaction logic for DetailUI.xaml
    /// </summary>
    public partial class DetailUI : Window
    {
        public DetailUI()
        {
            InitializeComponent();

            // The handler is attached after InitializeComponent, so a DataContext assigned before
            // this line does not build the content.
            DataContextChanged += new DependencyPropertyChangedEventHandler(DetailUI_DataContextChanged);
        }

        void DetailUI_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext == null)
            {
                return;
            }

            Problem problem = this.DataContext as Problem;
            
            if (string.IsNullOrEmpty(problem.Detail))
            {
                this.TitleString.Text = "No Details!";
                return;
            }

            FlowDocument doc = new FlowDocument();
            doc.Blocks.Add(new Paragraph(new Run(problem.Detail)));

            this.DetailContent.Document = doc;
        }
    }
}
