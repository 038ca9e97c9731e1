// Stand-in for the Monet rendering engine's views and their controllers, part of the renderer that
// is not rebuilt: a view holds a selection of objects with their properties, and its controllers
// take the shell's edits. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using MonetData.ObjectProperty.Base;
using MonetData.Enum;
using MonetData.Struct;
using MonetEngine.Controller;

namespace MonetEngine
{
    /// <summary>One selected object of a view.</summary>
    public class MonetSelection
    {
        public int ID { get; set; }
        public SelectionType Type { get; set; }
        public object Property { get; set; }
    }

    public class MonetView : UserControl
    {
        public MonetView()
        {
            Selection = new List<MonetSelection>();
            ObjectController = new ObjectController(this);
            TextController = new TextController();
            InsertController = new InsertController();
            PhotoFrameController = new PhotoFrameController();
        }

        /// <summary>The selected objects, which the engine fills.</summary>
        public List<MonetSelection> Selection { get; private set; }

        public ObjectController ObjectController { get; private set; }
        public TextController TextController { get; private set; }
        public InsertController InsertController { get; private set; }
        public PhotoFrameController PhotoFrameController { get; private set; }

        public event Action ObjectSelectionCleared;
        public event Action MultiObjectSelected;
        public event Action<ObjectPropertyBase> ObjectSelected;

        /// <summary>Replaces the selection, as a click in the view does, and tells the listeners.</summary>
        public void Select(params MonetSelection[] selection)
        {
            Selection.Clear();
            Selection.AddRange(selection);
            if (selection.Length == 0 && ObjectSelectionCleared != null)
                ObjectSelectionCleared();
            else if (selection.Length > 1 && MultiObjectSelected != null)
                MultiObjectSelected();
            else if (selection.Length == 1 && ObjectSelected != null)
                ObjectSelected(selection[0].Property as ObjectPropertyBase);
        }

        public List<MonetSelection> GetSelection()
        {
            return new List<MonetSelection>(Selection);
        }

        public object GetObjectProp(int id)
        {
            MonetSelection selection = Selection.Find(s => s.ID == id);
            return selection == null ? null : selection.Property;
        }

        /// <summary>
        /// The selection's type in the view's names (those the context menus are chosen by); Multiple
        /// for several objects, None for none, and the object's own type where the view has no name.
        /// </summary>
        public SelectionType SelectionType
        {
            get
            {
                if (Selection.Count != 1)
                    return Selection.Count == 0 ? SelectionType.None : SelectionType.Multiple;
                switch (Selection[0].Type)
                {
                    case SelectionType.TITLE_TEXT: return SelectionType.TitleText;
                    case SelectionType.BODY_TEXT: return SelectionType.BodyText;
                    case SelectionType.SHAPE: return SelectionType.Shape;
                    case SelectionType.PHOTOFRAME: return SelectionType.PhotoFrame;
                    case SelectionType.IMAGE: return SelectionType.Photo;
                    case SelectionType.VECTOR: return SelectionType.Graphic;
                    case SelectionType.CALENDAR: return SelectionType.Digit;
                    default: return Selection[0].Type;
                }
            }
        }
    }

    /// <summary>A small view that previews an effect.</summary>
    public class MonetPreviewView
    {
        public MonetPreviewView()
        {
            CustomizeSpecialEffectController = new CustomizeSpecialEffectController();
        }

        public CustomizeSpecialEffectController CustomizeSpecialEffectController { get; private set; }
    }
}

namespace MonetEngine.Controller
{
    public class ObjectController
    {
        private readonly MonetView _view;

        public ObjectController(MonetView view)
        {
            _view = view;
        }

        /// <summary>The property of the one selected object, or null.</summary>
        public object GetSelectionProperty()
        {
            return _view.Selection.Count == 1 ? _view.Selection[0].Property : null;
        }
    }

    public class TextController
    {
        public VertAlignment VerticalAlignment { get; private set; }
        public HorzAlignment HorizontalAlignment { get; private set; }
        public BodyTextLinkInfo LinkInfo { get; set; }

        public void DoSetVerticalAlignment(VertAlignment align) { VerticalAlignment = align; }
        public void DoSetHorizontalAlignment(HorzAlignment align) { HorizontalAlignment = align; }
        public BodyTextLinkInfo GetBodyTextLinkInfo() { return LinkInfo; }
    }

    public class InsertController
    {
        /// <summary>The characters inserted, in order.</summary>
        public List<string> Inserted { get; private set; } = new List<string>();

        public void DoInsertSpecialChar(string chars, object arg) { Inserted.Add(chars); }
    }

    public class PhotoFrameController
    {
        public bool Activated { get; set; }

        public bool IsPhotoFrameActivated() { return Activated; }
    }
}
