using System;
using System.Windows.Forms;
using L2.CommonControls;
using System.Drawing;

namespace MonkeySheet
{
     public partial class MCellEditorForm : SnapableForm
    {
        public delegate void OnCellTypeChangedDel( MCell newCell );
        /// <summary>
        /// Backing field for the explicit event accessors below. It is null when nothing is
        /// subscribed.
        /// </summary>
        private OnCellTypeChangedDel OnCellTypeChangedEvent;
        private MCell cellBeingEdited;

        private readonly string NAME_TEXT_CELL = "Text Cell", NAME_PRICE_CELL = "Price Cell";
        private readonly string JUSTIFICATION_CENTRE = "Centre", JUSTIFICATION_LEFT = "Left", JUSTIFICATION_RIGHT = "Right";
        private readonly string DIGITS_1 = "1 digit", DIGITS_2 = "2 digits", DIGITS_3 = "3 digits", DIGITS_4 = "4 digits";
        private readonly string DEFAULT_TEXT_2NDTEXTBOX_TEXT = "Enter text here",
                                DEFAULT_TEXT_2NDTEXTBOX_PRICE = "Enter epic here";

        /// <summary>
        /// Called when the user notifies the gui that the cell type they want has changed. We'll be passed
        /// an instance of the cell they want.
        /// </summary>
        public event OnCellTypeChangedDel OnCellTypeChanged
        {
            add { OnCellTypeChangedEvent += value; }
            remove { OnCellTypeChangedEvent -= value; }
        }

        /// <summary>
        /// CTOR
        /// </summary>
        public MCellEditorForm()
        {
            InitializeComponent();
            textBoxSecondParam.GotFocus += textBoxSecondParam_GotFocus;
        }

        /// <summary>
        /// Setting comboBoxCellType.SelectedItem raises SelectedValueChanged. That handler resets
        /// the text box and the third combo to their defaults. So the text, alignment and digit
        /// count below must be written after the type is selected, or they are overwritten.
        /// </summary>
        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );

            // Initialise the gui to the passed cell's state
            if ( cellBeingEdited is MTextCell )
            {
                MTextCell cell = cellBeingEdited as MTextCell;
                comboBoxCellType.SelectedItem = NAME_TEXT_CELL;
                textBoxSecondParam.Text = MTextCell.DEFAULT_TEXT == cell.DisplayText() ?
                    DEFAULT_TEXT_2NDTEXTBOX_TEXT : cell.DisplayText();
                // Any alignment other than MiddleCenter or MiddleLeft shows as "Right". Saving
                // then stores MiddleRight, so for example TopLeft becomes MiddleRight.
                comboBoxThirdParam.SelectedItem = CellAlignmentToEditorAlignment( cell.Justification );
            }
            else if ( cellBeingEdited is MPriceCell )
            {
                MPriceCell cell = cellBeingEdited as MPriceCell;
                comboBoxCellType.SelectedItem = NAME_PRICE_CELL; 
                textBoxSecondParam.Text = cell.Epic;
                // The cell's own digit count is shown, so saving unchanged keeps it. A count the
                // list does not offer keeps the default.
                if ( cell.NumLeadingFigsToRemove >= 1 && cell.NumLeadingFigsToRemove <= comboBoxThirdParam.Items.Count )
                    comboBoxThirdParam.SelectedIndex = cell.NumLeadingFigsToRemove - 1;
            }
            else  comboBoxCellType.SelectedIndex = 0;

            comboBoxCellType.Focus();
        }

        /// <summary>
        /// If the box holds either placeholder, it is cleared when it gains focus. The clear is
        /// posted with BeginInvoke so it runs after the focus change has been handled. A value the
        /// user typed that equals a placeholder is cleared too.
        /// </summary>
        private void textBoxSecondParam_GotFocus( object sender, EventArgs e )
        {
            if ( textBoxSecondParam.Text == DEFAULT_TEXT_2NDTEXTBOX_PRICE ||
                 textBoxSecondParam.Text == DEFAULT_TEXT_2NDTEXTBOX_TEXT )
            {
                BeginInvoke( new MethodInvoker ( () =>
                    textBoxSecondParam.Text = string.Empty ) );
            }
        }

        /// <summary>
        /// The cell that the user wants to edit. We will show the values  contained in this cell
        /// in our own GUI to the user (represented like a cell editor).
        /// </summary>
        public MCell CellBeingEdited
        {
            // This must be set before the form loads, because OnLoad reads cellBeingEdited. A null
            // value throws here when BgColour is read.
            set
            {
                cellBeingEdited = value;

                colourPicker1.SelectedColour = value.BgColour;
            }
        }

        private string CellAlignmentToEditorAlignment( System.Drawing.ContentAlignment align )
        {
            if ( align == System.Drawing.ContentAlignment.MiddleCenter ) return JUSTIFICATION_CENTRE;
            else if ( align == System.Drawing.ContentAlignment.MiddleLeft ) return JUSTIFICATION_LEFT;
            else return JUSTIFICATION_RIGHT;
        }

        /// <summary>
        /// Anything other than "Centre" or "Left" becomes MiddleRight, including a null selection.
        /// </summary>
        private System.Drawing.ContentAlignment EditorAlignmentToCellAlignment( string align )
        {
            if ( align == JUSTIFICATION_CENTRE ) return System.Drawing.ContentAlignment.MiddleCenter;
            else if ( align == JUSTIFICATION_LEFT ) return System.Drawing.ContentAlignment.MiddleLeft;
            else return System.Drawing.ContentAlignment.MiddleRight;
        }

        /// <summary>
        /// Builds a new cell rather than editing the old one, so a type switch is simply a new
        /// instance. Listeners receive it and decide whether to replace the original.
        /// </summary>
        private void saveButton_Click( object sender, EventArgs e )
        {
            MCell newCell = null;

            if ( (string)comboBoxCellType.SelectedItem == NAME_TEXT_CELL )
            {
                newCell = new MTextCell( cellBeingEdited.Coords )
                {
                    Text = textBoxSecondParam.Text,
                    Justification = EditorAlignmentToCellAlignment( (string)comboBoxThirdParam.SelectedItem ),
                    BgColour = colourPicker1.SelectedColour
            };
            }
            else
            {
                // The digit count is taken from the label. Any unmatched selection, including
                // none, gives 4.
                MPriceCell cell;
                // The number of decimals in the price displayed
                if ( (string)comboBoxThirdParam.SelectedItem == DIGITS_1 )
                    cell = new MPriceCell( cellBeingEdited.Coords, textBoxSecondParam.Text, 1 );
                else if ( (string)comboBoxThirdParam.SelectedItem == DIGITS_2 )
                    cell = new MPriceCell( cellBeingEdited.Coords, textBoxSecondParam.Text, 2 );
                else if ( (string)comboBoxThirdParam.SelectedItem == DIGITS_3 )
                    cell = new MPriceCell( cellBeingEdited.Coords, textBoxSecondParam.Text, 3 );
                else cell = new MPriceCell( cellBeingEdited.Coords, textBoxSecondParam.Text, 4 );
                cell.BgColour = colourPicker1.SelectedColour;
                newCell = cell;
            }
            // Ensure the cell we return has the correct co-ords.
            newCell.ScreenCoords = cellBeingEdited.ScreenCoords;
            // The handler runs before Close, so listeners see the new cell while the form is still
            // open.
            if (OnCellTypeChangedEvent != null)  OnCellTypeChangedEvent(newCell);

            this.Close();
        }

        private void cancelButton_Click( object sender, EventArgs e )
        {
            this.Close();
        }

        /// <summary>
        /// Invoke runs the setup synchronously on the UI thread. This event also fires while the
        /// combo is being loaded and from OnLoad.
        /// </summary>
        private void comboBoxCellType_SelectedValueChanged( object sender, EventArgs e )
        {
            // Install a fn to set up the 2nd and 3rd params /  fields to be displayed
            Invoke( new MethodInvoker( () => {
            if ( (string)comboBoxCellType.SelectedItem == NAME_TEXT_CELL )
            {
                comboBoxThirdParam.Enabled = true;
                textBoxSecondParam.Enabled = true;  
                lblFromOffer.Visible = false;

                lbSecondParamTitle.Text = "Text to display";
                textBoxSecondParam.Text = DEFAULT_TEXT_2NDTEXTBOX_TEXT;
                
                lblThirdParamTitle.Text = "Justified";
                // The items are cleared first so that switching type does not leave the other
                // type's options in the list.
                comboBoxThirdParam.Items.Clear();
                comboBoxThirdParam.Items.Add( JUSTIFICATION_CENTRE );
                comboBoxThirdParam.Items.Add( JUSTIFICATION_LEFT );
                comboBoxThirdParam.Items.Add( JUSTIFICATION_RIGHT );
                comboBoxThirdParam.SelectedIndex = 0;
            }
            else if ( (string)comboBoxCellType.SelectedItem == NAME_PRICE_CELL )
            {
                comboBoxThirdParam.Enabled = true;
                textBoxSecondParam.Enabled = true;

                lblFromOffer.Visible = true;
                lbSecondParamTitle.Text = "Epic";
                textBoxSecondParam.Text = DEFAULT_TEXT_2NDTEXTBOX_PRICE;

                lblThirdParamTitle.Text = "Trim first";
                comboBoxThirdParam.Items.Clear();
                comboBoxThirdParam.Items.Add( DIGITS_1 );
                comboBoxThirdParam.Items.Add( DIGITS_2 );
                comboBoxThirdParam.Items.Add( DIGITS_3 );
                comboBoxThirdParam.Items.Add( DIGITS_4 );
                // Index 1 makes "2 digits" the default for a new price cell.
                comboBoxThirdParam.SelectedIndex = 1;
            }
        } ) ); }
    }
}
