#region "Using directives"
using System;
using System.Windows.Forms;
#endregion

namespace RaldeRio.MfgCommon.Forms
{
    /// <summary>
    /// One pseudo-filter row in the lookup control
    /// </summary>
    public class LookupFilter
    {
        #region "Event argument classes and associated event delegates"
        /// <summary>
        /// Raised with this filter, not the edited control, as sender, whenever any of its value
        /// controls changes.
        /// </summary>
        internal event System.EventHandler OnFilterValueChanged;
        /// <summary>
        /// Raised with this filter as sender when Enter is pressed in any of its value controls.
        /// </summary>
        internal event System.EventHandler OnFilterValueEnterKeyPressed;
        /// <summary>
        /// Raised with this filter as sender and a LookupFilterDoubleClickEventArgs that tells
        /// which of the two controls was double-clicked.
        /// </summary>
        public event System.EventHandler OnDoubleClick;
        #endregion

        /// <summary>
        /// One specific filter column
        /// </summary>
        private LookupFilterTypes _type;

        /// <summary>
        /// One specific filter column
        /// </summary>
        public LookupFilterTypes Type
        {
            get
            {
                return _type;
            }

            // The controls are built once from Type by the constructor, so assigning Type later
            // leaves the existing controls in place, though SetLocationAndTabIndex reads the new
            // value.
            set
            {
                _type = value;
            }
        }
        private int _index;
        public int Index { get => _index; private set => _index = value; }

        private string _name;
        public string Name { get => _name; private set => _name = value; }

        /// <summary>
        /// By default a value typed in a filter will have trailling wildcard as "abc*"
        /// </summary>
        private Wildcards _applyWildcard;

        /// <summary>
        /// By default a value typed in a filter will have trailling wildcard as "abc*"
        /// </summary>
        public Wildcards ApplyWildcard
        {
            get
            {
                return _applyWildcard;
            }
            set
            {
                _applyWildcard = value;
            }
        }

        private Control _control;
        /// <summary>
        /// The first, or the lowest value filter control
        /// </summary>
        public Control Control
        {
            get
            {
                return _control;
            }
            set
            {
                _control = value;
            }
        }

        /// <summary>
        /// The second, or the highest value of the filter (control)
        /// </summary>
        private Control _control2nd;

        /// <summary>
        /// The second, or the highest value of the filter (control)
        /// </summary>
        public Control Control2nd
        {
            get
            {
                return _control2nd;
            }
            set
            {
                _control2nd = value;
            }
        }

        /// <summary>
        /// Type must be assigned before InitiateFilter runs, because that method chooses which
        /// controls to create from it; Index and Name can only be set here.
        /// </summary>
        public LookupFilter(LookupFilterTypes filterType, int index, string fieldName)
        {
            Type = filterType;
            Index = index;
            Name = fieldName;
            InitiateFilter();
        }

        /// <summary>
        /// This event is triggered every time a filter's value is changed.
        /// The RadLookupPlus holds a collection of LookupFilter objects. A filter object may
        /// have up to two value type fields; one scalar and one ranged.
        /// In case of a ranged-filter the control holding the different of the two values
        /// will trigger this event as well.
        /// </summary>
        /// <param name="sender">The control that triggered the event; Unimportent</param>
        /// <param name="e"></param>
        internal void FilterValue_Changed(object sender, EventArgs e)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot leave a null to invoke.
            System.EventHandler handler = OnFilterValueChanged;
            if ((handler != null))
            {
                // The incoming sender is dropped so that subscribers always receive the filter and
                // can read its Type, Index and Name.
                handler(this, e);
            }
        }

        internal void LookupFilter_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // A KeyPress for the Enter key arrives as a carriage return character.
            if ((e.KeyChar == '\r'))
            {
                System.EventHandler handlerEnterKeyPressed = OnFilterValueEnterKeyPressed;
                if ((handlerEnterKeyPressed != null))
                {
                    handlerEnterKeyPressed(this, e);
                }
            }
        }

        internal void SetLocationAndTabIndex(System.Drawing.Rectangle rect, int top, int tabIndex)
        {
            // InitiateFilter creates no control for Other, so Control is null here, and returning
            // first keeps the lines below from dereferencing it.
            if (Type == LookupFilterTypes.Other)
            {
                return;
            }
            // Rectangle.IsEmpty holds only when X, Y, Width and Height are all zero, which here
            // means hide the filter instead of placing it.
            if (rect.IsEmpty)
            {
                Control.Visible = false;
                Control.SendToBack();
                if (Control2nd != null)
                {
                    Control2nd.Visible = false;
                }
                return;
            }

            // Only the horizontal position and width come from rect; the vertical position comes
            // from top.
            Control.Visible = true;
            Control.Width = rect.Width;
            Control.Location = new System.Drawing.Point(rect.Left, top);
            Control.TabIndex = tabIndex;
            if (Control2nd != null)
            {
                Control2nd.Visible = Control.Visible;
                Control2nd.Width = Control.Width;
                // The second control sits directly above the first, e.g. top 40 with a first
                // control 20 high puts it at y 20.
                Control2nd.Location = new System.Drawing.Point(rect.Left, (top - Control.Size.Height));
                // The pair gets consecutive tab stops, e.g. tabIndex 5 gives 5 to the lower
                // control and 6 to the upper one, so callers should step tabIndex by two for
                // ranged filters.
                Control2nd.TabIndex = (Control.TabIndex + 1);
            }
        }
        /// <summary>
        /// Setup one of two filter controls
        /// </summary>
        private void InitiateFilter()
        {
            // Both controls start null, so any type without a case below, such as Other, ends with
            // no controls and no double-click wiring.
            Control = null;
            Control2nd = null;
            // Every filter begins with a trailing wildcard; a caller can change ApplyWildcard
            // after construction.
            ApplyWildcard = Wildcards.AfterOnly;
            switch (Type)
            {
                // Three states let the filter start Indeterminate, distinct from checked and
                // unchecked, and CheckStateChanged reports any move between them.
                case LookupFilterTypes.Bool:
                    Control = new System.Windows.Forms.CheckBox();
                    ((System.Windows.Forms.CheckBox)Control).CheckState = System.Windows.Forms.CheckState.Indeterminate;
                    ((System.Windows.Forms.CheckBox)Control).ThreeState = true;
                    ((System.Windows.Forms.CheckBox)Control).CheckStateChanged += FilterValue_Changed;
                    ((System.Windows.Forms.CheckBox)Control).CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    ((System.Windows.Forms.CheckBox)Control).KeyPress += LookupFilter_KeyPress;
                    break;
                // A ranged date filter gets two pickers that both start unchecked; a change in
                // either raises the same OnFilterValueChanged event.
                case LookupFilterTypes.Date:
                    Control = new System.Windows.Forms.DateTimePicker();
                    ((System.Windows.Forms.DateTimePicker)Control).ShowCheckBox = true;
                    ((System.Windows.Forms.DateTimePicker)Control).Checked = false;
                    ((System.Windows.Forms.DateTimePicker)Control).ValueChanged += FilterValue_Changed;
                    ((System.Windows.Forms.DateTimePicker)Control).KeyPress += LookupFilter_KeyPress;
                    Control2nd = new System.Windows.Forms.DateTimePicker();
                    ((System.Windows.Forms.DateTimePicker)Control2nd).ShowCheckBox = true;
                    ((System.Windows.Forms.DateTimePicker)Control2nd).Checked = false;
                    ((System.Windows.Forms.DateTimePicker)Control2nd).ValueChanged += FilterValue_Changed;
                    ((System.Windows.Forms.DateTimePicker)Control2nd).KeyPress += LookupFilter_KeyPress;
                    break;
                // A ranged number filter uses two plain text boxes, so no numeric check happens at
                // this level.
                case LookupFilterTypes.Number:
                    Control = new System.Windows.Forms.TextBox();
                    ((System.Windows.Forms.TextBox)Control).TextChanged += FilterValue_Changed;
                    ((System.Windows.Forms.TextBox)Control).KeyPress += LookupFilter_KeyPress;
                    Control2nd = new System.Windows.Forms.TextBox();
                    ((System.Windows.Forms.TextBox)Control2nd).TextChanged += FilterValue_Changed;
                    ((System.Windows.Forms.TextBox)Control2nd).KeyPress += LookupFilter_KeyPress;
                    break;
                // Text filters get a single box, leaving Control2nd null, which
                // SetLocationAndTabIndex treats as an unranged filter.
                case LookupFilterTypes.Text:
                    Control = new System.Windows.Forms.TextBox();
                    ((System.Windows.Forms.TextBox)Control).TextChanged += FilterValue_Changed;
                    ((System.Windows.Forms.TextBox)Control).KeyPress += LookupFilter_KeyPress;

                    break;
            }

            if (Control != null)
            {
                // These names are the only way the shared double-click handler can tell the two
                // controls apart.
                Control.Name = LookupFilterControl.FilterBase.ToString();
                Control.MouseDoubleClick += Control_MouseDoubleClick;
            }
            if (Control2nd != null)
            {
                Control2nd.Name = LookupFilterControl.Filter2nd.ToString();
                Control2nd.MouseDoubleClick += Control_MouseDoubleClick;
            }
        }


        private void Control_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var val = LookupFilterControl.FilterBase;
            // The sender is identified by comparing its Name; any name other than the Filter2nd
            // one, including a renamed control, is reported as FilterBase.
            if (((System.Windows.Forms.Control)(sender)).Name.Equals(LookupFilterControl.Filter2nd.ToString()))
            {
                val = LookupFilterControl.Filter2nd;
            }
            // Wraps the filter and the identified control in event args and hands them to
            // OnFilterDoubleClick.
            OnFilterDoubleClick(new LookupFilterDoubleClickEventArgs(this, val));
        }

        private void OnFilterDoubleClick(LookupFilterDoubleClickEventArgs doubleCklickEventArgs)
        {
            System.EventHandler handlerDoubleClick = OnDoubleClick;
            if ((handlerDoubleClick != null))
            {
                // The args go out typed as EventArgs, so subscribers must cast to
                // LookupFilterDoubleClickEventArgs to read which control was clicked.
                handlerDoubleClick(this, doubleCklickEventArgs);
            }

        }
    }
}
