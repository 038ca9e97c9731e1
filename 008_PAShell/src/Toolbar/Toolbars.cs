using System.Windows;
using System.Windows.Controls;

namespace PAShell.Toolbar
{
    /// <summary>
    /// A toolbar the shell shows for the selection; its data context is the selected object's
    /// properties.
    /// </summary>
    public class EditToolbar : UserControl
    {
        /// <summary>Ends any edit in progress in the toolbar's controls before it is hidden.</summary>
        public virtual void ClearControls()
        {
        }
    }

    public class PhotoFrameEditPopupControl : EditToolbar { }

    public class ShapeEditPopupControl : EditToolbar { }

    /// <summary>
    /// The title text toolbar: its special-effect panels show the selected title's effect and
    /// apply their choices to a preview.
    /// </summary>
    public class TitleTextEditPopupControl : EditToolbar
    {
        private readonly Feature.SpecialEffect.SPEffectZoom _zoom = new Feature.SpecialEffect.SPEffectZoom();
        private readonly Feature.SpecialEffect.SPEffectStrata _strata = new Feature.SpecialEffect.SPEffectStrata();

        public TitleTextEditPopupControl()
        {
            MonetEngine.MonetPreviewView preview = new MonetEngine.MonetPreviewView();
            _zoom.PreviewView = preview;
            _strata.PreviewView = preview;
            // the preview shows each applied choice; the toolbar has nothing more to update
            _zoom.SpecialEffectChanged += delegate { };
            _strata.SpecialEffectChanged += delegate { };
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { _zoom, _strata } };
            DataContextChanged += (s, e) =>
            {
                MonetData.ObjectProperty.ElementProperty.TitleText title = e.NewValue as MonetData.ObjectProperty.ElementProperty.TitleText;
                if (title != null)
                {
                    _zoom.SetSpecialEffect(title.CustomSpecialEffect);
                    _strata.SetSpecialEffect(title.CustomSpecialEffect);
                }
            };
        }
    }

    public class CalendarPopupControl : EditToolbar { }

    public class PhotoPopupControl : EditToolbar { }

    public class ObjectPopupControl : EditToolbar { }

    /// <summary>The layers popup, shown while a view is open.</summary>
    public class LayerPopupControl : EditToolbar
    {
        public Visibility VisualStatus { get; set; }
    }

    /// <summary>Fill and line colours of the selection.</summary>
    public class ColorEditToolbar : UserControl
    {
        public ColorEditToolbar()
        {
            Btn_FillColor = new Button { Content = "Fill" };
            Btn_LineColor = new Button { Content = "Line" };
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { Btn_FillColor, Btn_LineColor } };
        }

        public Button Btn_FillColor { get; private set; }
        public Button Btn_LineColor { get; private set; }
    }

    /// <summary>Outline and effects of the selection's shape.</summary>
    public class ShapeEditControl : UserControl
    {
        public ShapeEditControl()
        {
            CB_OutlinePoint = new ComboBox();
            Grid_Effects = new Grid();
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { CB_OutlinePoint, Grid_Effects } };
        }

        public ComboBox CB_OutlinePoint { get; private set; }
        public Grid Grid_Effects { get; private set; }
    }

    /// <summary>Object commands of the selection.</summary>
    public class ObjectControl : UserControl
    {
        public ObjectControl()
        {
            Btn_ObjectProperties = new Button { Content = "Properties" };
            Content = Btn_ObjectProperties;
        }

        public Button Btn_ObjectProperties { get; private set; }
    }
}
