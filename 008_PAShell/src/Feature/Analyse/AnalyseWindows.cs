using System.Windows;

namespace PAShell.Feature.Analyse
{
    /// <summary>The template designers' analysis tool for the open template.</summary>
    public class TemplateAnalyserWindow : Window
    {
        public TemplateAnalyserWindow() { Title = "Template Analyser"; Width = 480; Height = 360; }
    }

    /// <summary>The designers' import of paper stock information.</summary>
    public class PaperStockInfoAnalyser : Window
    {
        public PaperStockInfoAnalyser() { Title = "Import Paper Stock Info"; Width = 480; Height = 360; }
    }

    /// <summary>The designers' choice of the template range to work on.</summary>
    public class TemplateRangeWindow : Window
    {
        public TemplateRangeWindow() { Title = "Template Range"; Width = 360; Height = 200; }
    }
}
