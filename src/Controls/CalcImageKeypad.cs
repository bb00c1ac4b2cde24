/*
 * Implements a panel that paints a whole keypad as one pre-drawn bitmap and turns mouse clicks on
 * regions of it into key commands. The keypad type given at construction drives two parallel
 * switches. DrawKeypadImages renders a normal and a pressed bitmap through DrawKeypad, and
 * LoadKeypad builds the columns of button areas used for hit testing, each tagged with a
 * KeyCommands value. A mouse press records the key under the pointer and repaints just that area
 * from the pressed bitmap; a release over the same key raises KeypadKeyPressed. The number base,
 * the RPN setting and a sixteenths entry mode change both drawing and layout, so the two are
 * rebuilt together.
 */
namespace Valsara.Advantage.Controls {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Timers;
    using System.Web.Services;
    using System.Windows.Forms;
    using Valsara.Advantage.Enums;
    using ContentAlignment = Valsara.Advantage.Enums.ContentAlignment;

    /// <summary>
    /// The CalcImageKeypad displays a set of virtual buttons combined into a single image.  Those button areas are accessible
    /// and respond as buttons to user input.
    /// </summary>
    public partial class CalcImageKeypad : System.Windows.Forms.Panel {

        // Private (backing) fields for properties:

        private KeyCommands    lastKeyPressed = KeyCommands.KeyNone;
        /// <summary>
        /// Starts as decimal, so a main keypad is first drawn and laid out with the decimal digit
        /// columns. After construction only SetBase changes it.
        /// </summary>
        private Bases          currentBase    = Bases.Dec;

        /// <summary>
        /// Both LoadKeypad and DrawKeypadImages set this to false before anything else and may then
        /// set it again. It therefore holds whatever the most recent of those two calls decided. It
        /// can turn true only in the decimal branch of MainKeypadWithTabs or in the TabMini case.
        /// </summary>
        private bool           use16Keys      =  false; // whether or not to add keys used for 16ths keyboard

        // Private (local) fields:

        // Index to the image used for the main keypad and some others (Solver, Estimator)
        private KeypadIndex    keypadIndex;

        // Gory Graphics stuff:
        private Image          kpImage;             // Image for unpressed buttons
        /// <summary>
        /// Drawn by the same DrawKeypad object as kpImage. OnPaint copies from it only the area in
        /// pressedRect, at the same position, so only the held key changes look while the rest of
        /// the keypad keeps showing kpImage.
        /// </summary>
        private Image          kpPressed;           // Image with one button pressed

        /// <summary>
        /// The hit-test layout, built by LoadKeypad. Each KeypadColumn carries left and right
        /// bounds and an array of buttons with top and bottom bounds and a keyID, as
        /// DrawUnitsOnButtons reads them. The whole array is replaced on every LoadKeypad call. Its
        /// length depends on the keypad type, from one column for PopupDialog to eight for TabMini.
        /// </summary>
        private KeypadColumn[] columns;             // fields used to hold button definitions
        /// <summary>
        /// A copy of pressedRect taken at mouse down. OnMouseUp invalidates this saved rectangle,
        /// so the area that was drawn pressed is the one repainted on release, whatever pressedRect
        /// holds by then.
        /// </summary>
        private Rectangle      lastRect;            // rectangle the last key touched
        /// <summary>
        /// OnMouseDown copies it into lastRect and invalidates it right after the GetKeyPressed hit
        /// test. OnPaint uses it as both source and destination when copying from kpPressed, and as
        /// the label box for a pressed MiniUnits key.
        /// </summary>
        private Rectangle      pressedRect;         // rect of pressed button (or rectangle to redraw).

        #region Constructors:

        /// <summary>
        /// Fills the whole parent, starting at its top-left corner. Parent is assigned first
        /// because the bounds are read from its size; assigning Parent also adds the panel to the
        /// parent's Controls collection. The images are drawn before the layout is loaded, so after
        /// construction Use16Keys holds LoadKeypad's decision.
        /// </summary>
        public CalcImageKeypad(System.Windows.Forms.Control parent, KeypadIndex keypadTypeIndex) {
            this.Parent     = parent;
            this.Bounds     = new Rectangle(0, 0, parent.Width, parent.Height);

            this.keypadIndex = keypadTypeIndex;

            DrawKeypadImages();
            LoadKeypad();  // creates and fills buttons arrays
        }

        /// <summary>
        /// Uses the caller's rectangle as given. OnPaint always draws the keypad image from the
        /// panel's origin at the image's own size, so a rectangle smaller than the image crops the
        /// keypad.
        /// </summary>
        public CalcImageKeypad(System.Windows.Forms.Control parent, KeypadIndex keypadTypeIndex, Rectangle bounds)
        {
            this.Parent = parent;
            this.Bounds = bounds ;

            this.keypadIndex = keypadTypeIndex ;

            DrawKeypadImages();
            LoadKeypad();  // creates and fills buttons arrays
        }

        /// <summary>
        /// DrawKeypadImages has to run before Bounds is set, because the height is read from
        /// kpImage. The keypad type must therefore be one that DrawKeypadImages handles; otherwise
        /// kpImage is still null when its height is read. The parameters come as top then left,
        /// while the Rectangle below takes the left value first.
        /// </summary>
        public CalcImageKeypad(System.Windows.Forms.Control parent, KeypadIndex keypadTypeIndex, int top, int left)
        {
            this.Parent = parent;
            this.keypadIndex = keypadTypeIndex ;

            DrawKeypadImages();
            // The width runs from left to the parent's right edge. Example: a parent 240 wide with
            // left 0 and top 30 gives a rectangle at x 0, y 30, 240 wide and as tall as the keypad
            // image.
            this.Bounds =  new Rectangle(left, top, parent.Width - left, kpImage.Height);
            LoadKeypad();  // creates and fills buttons arrays
        }

        #endregion

        /// <summary> Dispose the control. </summary>
        protected override void Dispose (bool disposing) {
            // Both bitmaps are released here, whatever the value of disposing, before the panel
            // itself is disposed. The null checks cover a keypad type that never produced images.
            if(kpImage != null) kpImage.Dispose();
            if(kpPressed != null) kpPressed.Dispose();

            base.Dispose(disposing);
        }

        #region Properties

        /// <summary>
        /// A read-only view of the base used by the last rebuild. Change it through SetBase so that
        /// the images and the hit layout of a main keypad are rebuilt to match.
        /// </summary>
        public Bases  CurrentBase {
            get { return currentBase; }
        }

        /// <summary>
        /// True only while a main or tab keypad is using its sixteenths face, where keys 10 to 15
        /// appear as extra keys. After construction it reflects LoadKeypad's check; after a rebuild
        /// in SetBase it reflects the check made by DrawKeypadImages.
        /// </summary>
        public bool   Use16Keys {
            get { return use16Keys; }
        }

        /// <summary>
        /// Description of the keypad ststus
        /// </summary>
        public override string Text {
            get {
                return base.Text;
            }
            // Invalidate only queues a repaint of the whole control. The paint itself runs later,
            // after base.Text has been updated, so OnPaint draws the new text in the strip at the
            // top-left of the keypad.
            set {
                base.Invalidate();
                base.Text = value;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Set the current number base (BIN, OCT, HEX...) re-draws keypad if needed.
        /// </summary>
        /// <param name="newBase">Enum indicating the Number base.</param>
        /// <param name="forceUpdate">If true, the keypad is re-drawn even if the number base hasn't changed.</param>
        public void SetBase(Bases newBase, bool forceUpdate) {

            // Work happens only on a change of base or when forceUpdate is set. A call with the
            // current base and false does nothing at all, not even a repaint.
            if(newBase != currentBase || forceUpdate) {
                this.currentBase = newBase;
                // Only these two types have images or layouts that vary. MainKeypadWithTabs swaps
                // its three digit columns per base, and TabMini re-checks the sixteenths mode and
                // the RPN setting. Other types keep their images and layout and are only
                // repainted. Example: switching the main keypad from Dec to Bin keeps columns 0, 1
                // and 5 and replaces columns 2 to 4 with three full-height keys: 0, 1, and Enter
                // or =.
                if(this.keypadIndex == KeypadIndex.MainKeypadWithTabs || this.keypadIndex == KeypadIndex.TabMini) {
                    LoadKeypad();
                    DrawKeypadImages();
                }
                // A whole-control invalidate, so the next paint shows the new image everywhere
                // rather than only in a key's area.
                base.Invalidate();
            }
        }

        /// <summary>
        /// Re-draws the Keypad with setting calulator keys
        /// </summary>
        public void RedrawKeypad() {
            // Rebuilds only the two bitmaps from the current base and settings; the columns built
            // by LoadKeypad are kept. A change that alters which command sits under a key, such as
            // the RPN setting choosing Enter or =, or the sixteenths mode, also needs LoadKeypad.
            // SetBase with forceUpdate runs LoadKeypad for MainKeypadWithTabs and TabMini.
            DrawKeypadImages();
            base.Invalidate();
        }

        #endregion Public methods

        /// <summary>
        /// Loads definitions of buttons and layout for the Keypad.  Loads or creates them all here.
        /// </summary>
        private void LoadKeypad() {

            // Cleared first, so every keypad type without a sixteenths check reports false. Only
            // the decimal main keypad and TabMini set it again below.
            use16Keys = false;
            switch(this.keypadIndex) {
                case KeypadIndex.Math1:
                    // In every layout in this method, the third InitColumn argument equals the
                    // number of InitButton calls that follow for that column. Worked example for
                    // the square key: DrawKeypadImages draws it from x 3 to 40 and y 3 to 19, and
                    // its hit area here is column 3 to 39 with row 3 to 18. Math1 uses the same
                    // keys and numbers as MiniMath below.
                    columns = new KeypadColumn[5];

                    columns[0].InitColumn(3, 39, 3);
                    columns[0].Buttons[0].InitButton( 3, 18, KeyCommands.KeySquare);
                    columns[0].Buttons[1].InitButton(21, 36, KeyCommands.KeySquareRoot);
                    columns[0].Buttons[2].InitButton(39, 54, KeyCommands.KeyYToTheXPower);

                    columns[1].InitColumn(43, 79, 3);
                    columns[1].Buttons[0].InitButton( 3, 18, KeyCommands.KeyLog);
                    columns[1].Buttons[1].InitButton(21, 36, KeyCommands.Key10ToTheXPower);
                    columns[1].Buttons[2].InitButton(39, 54, KeyCommands.KeyInverse);

                    columns[2].InitColumn(83, 119, 3);
                    columns[2].Buttons[0].InitButton( 3, 18, KeyCommands.KeyLn);
                    columns[2].Buttons[1].InitButton(21, 36, KeyCommands.KeyEToTheXPower);
                    columns[2].Buttons[2].InitButton(39, 54, KeyCommands.KeyFactorial);

                    columns[3].InitColumn(123, 159, 3);
                    columns[3].Buttons[0].InitButton( 3, 18, KeyCommands.KeySIN);
                    columns[3].Buttons[1].InitButton(21, 36, KeyCommands.KeyCOS);
                    columns[3].Buttons[2].InitButton(39, 54, KeyCommands.KeyTAN);

                    columns[4].InitColumn(163, 199, 3);
                    columns[4].Buttons[0].InitButton( 3, 18, KeyCommands.KeyASIN);
                    columns[4].Buttons[1].InitButton(21, 36, KeyCommands.KeyACOS);
                    columns[4].Buttons[2].InitButton(39, 54, KeyCommands.KeyATAN);

                    break;

                case KeypadIndex.Solver:
                    // Seven single-key columns along one row at y 17 to 32. The toggle key is the
                    // only one in the top row, y 1 to 14. Columns 5 and 6 overlap in x but not in
                    // rows, so toggle and Clear stay apart.
                    columns = new KeypadColumn[7];

                    columns[0].InitColumn( 2, 34, 1);
                    columns[0].Buttons[0].InitButton(17, 32, KeyCommands.KeyPickSolver);

                    columns[1].InitColumn(38, 62, 1);
                    columns[1].Buttons[0].InitButton(17, 32, KeyCommands.KeySolverFieldFIX);

                    columns[2].InitColumn(67, 101, 1);
                    columns[2].Buttons[0].InitButton(17, 32, KeyCommands.KeyRecall);

                    columns[3].InitColumn(106, 152, 1);
                    columns[3].Buttons[0].InitButton(17, 32, KeyCommands.KeyConvertUnits);

                    columns[4].InitColumn(157, 203, 1);
                    columns[4].Buttons[0].InitButton(17, 32, KeyCommands.KeyDiagram);

                    columns[5].InitColumn(204, 239, 1);
                    columns[5].Buttons[0].InitButton( 1, 14, KeyCommands.KeyToggleKeypad);
                    columns[6].InitColumn(208, 239, 1);
                    columns[6].Buttons[0].InitButton(17, 32, KeyCommands.KeyClear);


                    break;

                case KeypadIndex.Memory:
                    // The same hit layout as Tape. DrawKeypadImages draws the two with different
                    // colours only.
                    columns = new KeypadColumn[4];

                    columns[0].InitColumn(  4,  41, 1);
                    columns[0].Buttons[0].InitButton (17, 32,  KeyCommands.KeyRecall);

                    columns[1].InitColumn( 46,  94, 1);
                    columns[1].Buttons[0].InitButton (17, 32, KeyCommands.KeyConvertUnits);

                    columns[2].InitColumn( 99, 132, 1);
                    columns[2].Buttons[0].InitButton (17, 32, KeyCommands.KeyClear);

                    columns[3].InitColumn(205, 237, 1);
                    columns[3].Buttons[0].InitButton ( 1, 14, KeyCommands.KeyToggleKeypad);
                    break;

                case KeypadIndex.Tape:
                    columns = new KeypadColumn[4];

                    columns[0].InitColumn(  4,  41, 1);
                    columns[0].Buttons[0].InitButton (17, 32, KeyCommands.KeyRecall);

                    columns[1].InitColumn( 46,  94, 1);
                    columns[1].Buttons[0].InitButton (17, 32, KeyCommands.KeyConvertUnits);

                    columns[2].InitColumn( 99, 132, 1);
                    columns[2].Buttons[0].InitButton (17, 32, KeyCommands.KeyClear);

                    columns[3].InitColumn(205, 237, 1);
                    columns[3].Buttons[0].InitButton ( 1, 14, KeyCommands.KeyToggleKeypad);
                    break;

                case KeypadIndex.TabsOptionsHelp:
                    // Two image keys, Settings and Help. Their hit columns start at x 6 and 29,
                    // where DrawKeypadImages places the Options and Help image pairs.
                    columns = new KeypadColumn[2];

                    columns[0].InitColumn( 6,  27, 1);
                    columns[0].Buttons[0].InitButton( 2, 20, KeyCommands.KeySettings);

                    columns[1].InitColumn(29,  51, 1);
                    columns[1].Buttons[0].InitButton( 2, 20, KeyCommands.KeyHelp);
                    break;

                case KeypadIndex.PopupDialog: // button in top right corner of popup
                    columns = new KeypadColumn[1];

                    // The hit area, x 206 to 230 and y 1 to 18, surrounds the OK image that
                    // DrawKeypadImages places at x 210, y 1.
                    columns[0].InitColumn(206, 230, 1);
                    columns[0].Buttons[0].InitButton(1, 18,  KeyCommands.KeyOK);
                    break;

                case KeypadIndex.Estimator:
                    // Seven single-key columns like Solver, with Store and Default in place of
                    // KeySolverFieldFIX and Diagram. The toggle key again sits in rows 1 to 14
                    // above Clear's row, within almost the same x range.
                    this.columns = new KeypadColumn[7];

                    this.columns[0].InitColumn(  2,  32, 1);
                    this.columns[0].Buttons[0].InitButton(17, 32, KeyCommands.KeyPickSolver);

                    this.columns[1].InitColumn( 37,  72, 1);
                    this.columns[1].Buttons[0].InitButton(17, 32, KeyCommands.KeyStore);

                    this.columns[2].InitColumn( 77, 112, 1);
                    this.columns[2].Buttons[0].InitButton(17, 32, KeyCommands.KeyRecall);

                    this.columns[3].InitColumn(117, 163, 1);
                    this.columns[3].Buttons[0].InitButton(17, 32, KeyCommands.KeyConvertUnits);

                    this.columns[4].InitColumn(160, 201, 1);
                    this.columns[4].Buttons[0].InitButton(17, 32, KeyCommands.KeyDefault);

                    this.columns[5].InitColumn(204, 238, 1);
                    this.columns[5].Buttons[0].InitButton(17, 32, KeyCommands.KeyClear);

                    this.columns[6].InitColumn(205, 237, 1);
                    this.columns[6].Buttons[0].InitButton( 1, 14, KeyCommands.KeyToggleKeypad);

                    break;

                case KeypadIndex.MainKeypadWithTabs: // this is the full size keypad that was created to shorten the calculator window

                    // Column 0: SOLVER, Set, Recall, Memory, Recall, M+, M-
                    columns = new KeypadColumn[6];
                    // Six columns: two fixed function columns of seven keys, three digit columns
                    // filled only by the base switch below, and a fixed operator column. Because
                    // columns 2 to 4 depend on currentBase, SetBase has to rebuild this layout
                    // whenever the base changes.
                    this.columns[0].InitColumn(  2,  37,    7);
                    this.columns[0].Buttons[ 0].InitButton( 2,  20, KeyCommands.KeyPickSolver);       // Pick Solver
                    this.columns[0].Buttons[ 1].InitButton(24,  42, KeyCommands.KeySolverSet);        // Set Value
                    this.columns[0].Buttons[ 2].InitButton(46,  64, KeyCommands.KeySolverRecall);     // Solver Recall
                    this.columns[0].Buttons[ 3].InitButton(68,  86, KeyCommands.KeyMemory);           // Memory
                    this.columns[0].Buttons[ 4].InitButton(90, 108, KeyCommands.KeyRecall);           // Recall (Memory's)
                    this.columns[0].Buttons[ 5].InitButton(112,130, KeyCommands.KeyMemoryPlus);      // Memory Plus
                    this.columns[0].Buttons[ 6].InitButton(134,153, KeyCommands.KeyMemorySubtract);      // Memory Subtract

                    // Column 1: EST/STORE, +/-, EEX, x-y, Roll Down, %, Pi
                    this.columns[1].InitColumn( 42,  77, 7);
                    this.columns[1].Buttons[ 0].InitButton( 2, 20, KeyCommands.KeyEstimatorStore);  // Estimator Store key
                    this.columns[1].Buttons[ 1].InitButton(24, 42, KeyCommands.KeyToggleSign);  // +/-
                    this.columns[1].Buttons[ 2].InitButton(46, 64, KeyCommands.KeyEEX);        // EEX
                    this.columns[1].Buttons[ 3].InitButton(68, 86, KeyCommands.KeySwapXandY);     // Swap X & Y
                    this.columns[1].Buttons[ 4].InitButton(90,108, KeyCommands.KeyRollStackDown); // Roll Down
                    this.columns[1].Buttons[ 5].InitButton(112,130, KeyCommands.KeyPercent);       // Percent
                    this.columns[1].Buttons[ 6].InitButton(134,153, KeyCommands.KeyPI);            // Pi

                    // Columns 2-4: Conditional on the number base.
                    // Decimal with 16ths Key look-up
                    switch(currentBase) {
                        // One key per column, each spanning the full height, y 2 to 153. Every
                        // base repeats the same RPN choice, so the last digit column always ends
                        // in Enter in RPN mode and in = otherwise.
                        case Bases.Bin:  // 0  1  RPN?Enter:=
                            // 0
                            this.columns[2].InitColumn(82, 117, 1);
                            this.columns[2].Buttons[0].InitButton(  2, 153, KeyCommands.Key0);
                            // 1
                            this.columns[3].InitColumn(122, 157, 1);
                            this.columns[3].Buttons[0].InitButton(  2, 153, KeyCommands.Key1);
                            // RPN?Enter:=
                            this.columns[4].InitColumn(162, 197, 1);
                            if(App.Settings.RPNMode) {
                                this.columns[4].Buttons[0].InitButton(  2, 153, KeyCommands.KeyEnter);
                            }
                            else {
                                this.columns[4].Buttons[0].InitButton(  2, 153, KeyCommands.KeyEqual);
                            }
                            break;

                        // Three rows per column, read top to bottom as 5 6 7, then 2 3 4, then 0,
                        // 1 and the entry key. The digits therefore rise upward as on an ordinary
                        // calculator pad.
                        case Bases.Oct:  // 5,2,0  6,3,1  7,4,RPN?Enter:=
                            // 5,2,0
                            this.columns[2].InitColumn(82, 117, 3);
                            this.columns[2].Buttons[0].InitButton(  3,  50, KeyCommands.Key5);
                            this.columns[2].Buttons[1].InitButton( 54, 101, KeyCommands.Key2);
                            this.columns[2].Buttons[2].InitButton(105, 153, KeyCommands.Key0);
                            // 6,3,1
                            this.columns[3].InitColumn(122, 157, 3);
                            this.columns[3].Buttons[0].InitButton(  3,  50, KeyCommands.Key6);
                            this.columns[3].Buttons[1].InitButton( 54, 101, KeyCommands.Key3);
                            this.columns[3].Buttons[2].InitButton(105, 153, KeyCommands.Key1);
                            // 7,4, RPN?Enter:=
                            this.columns[4].InitColumn(162, 197, 3);
                            this.columns[4].Buttons[0].InitButton(  3,  50, KeyCommands.Key7);
                            this.columns[4].Buttons[1].InitButton( 54, 101, KeyCommands.Key4);
                            if(App.Settings.RPNMode) {
                                this.columns[4].Buttons[2].InitButton( 105, 153, KeyCommands.KeyEnter);
                            }
                            else {
                                this.columns[4].Buttons[2].InitButton( 105, 153, KeyCommands.KeyEqual);
                            }
                            break;

                        case Bases.Dec:  // 7,8,9  4,5,6  1,2,3  0,",."
                            use16Keys = false;
                            // The sixteenths face is used only when three things hold: the
                            // Use16KeyEntryMode setting is on, the X value is not shown as a
                            // decimal, and its unit symbol is exactly "ft". An exception anywhere
                            // in that chain, such as a null unit definition, is swallowed and
                            // leaves the ordinary face. The same check appears in the TabMini case
                            // and twice in DrawKeypadImages; labels and commands agree only while
                            // all four copies test the same things.
                            try {
                                //if unit != null - this call assumes the defvalues are loaded
                                if (App.Settings.Use16KeyEntryMode) {
                                    if (!App.MainDisplay.XValue.DisplayAsDecimal) {
                                        if (App.MainDisplay.XValue.UnitDefinition.Symbol == "ft") {
                                            use16Keys = true;
                                        }
                                    }
                                }
                            } catch {
                            }
                            // Six rows of 21 pixels with 5-pixel gaps, starting at 2, 28, 54, 80,
                            // 106 and 132. Key10 to Key15 fill the top two rows above the ordinary
                            // digits, and the decimal key keeps the bottom middle cell.
                            if (use16Keys) {
                                //13,10,7,4,1,0
                                this.columns[2].InitColumn(82, 117, 6);
                                this.columns[2].Buttons[0].InitButton(  2,  23, KeyCommands.Key13);
                                this.columns[2].Buttons[1].InitButton( 28,  49, KeyCommands.Key10);
                                this.columns[2].Buttons[2].InitButton( 54,  75, KeyCommands.Key7);
                                this.columns[2].Buttons[3].InitButton( 80,  101, KeyCommands.Key4);
                                this.columns[2].Buttons[4].InitButton( 106, 127, KeyCommands.Key1);
                                this.columns[2].Buttons[5].InitButton( 132, 153, KeyCommands.Key0);
                                //14,11,8,5,2,.
                                this.columns[3].InitColumn(122, 157, 6);
                                this.columns[3].Buttons[0].InitButton(  2,  23, KeyCommands.Key14);
                                this.columns[3].Buttons[1].InitButton( 28,  49, KeyCommands.Key11);
                                this.columns[3].Buttons[2].InitButton( 54,  75, KeyCommands.Key8);
                                this.columns[3].Buttons[3].InitButton( 80,  101, KeyCommands.Key5);
                                this.columns[3].Buttons[4].InitButton( 106, 127, KeyCommands.Key2);
                                this.columns[3].Buttons[5].InitButton( 132, 153, KeyCommands.KeyDecimal);
                                //15,12,9,6,3,enter
                                this.columns[4].InitColumn(162, 197, 6);
                                this.columns[4].Buttons[0].InitButton(  2,  23, KeyCommands.Key15);
                                this.columns[4].Buttons[1].InitButton( 28,  49, KeyCommands.Key12);
                                this.columns[4].Buttons[2].InitButton( 54,  75, KeyCommands.Key9);
                                this.columns[4].Buttons[3].InitButton( 80,  101, KeyCommands.Key6);
                                this.columns[4].Buttons[4].InitButton( 106, 127, KeyCommands.Key3);
                                if(App.Settings.RPNMode) {
                                    this.columns[4].Buttons[5].InitButton( 132, 153, KeyCommands.KeyEnter);
                                }
                                else {
                                    this.columns[4].Buttons[5].InitButton( 132, 153, KeyCommands.KeyEqual);
                                }
                            }
                            else {
                                //7,4,1,0
                                this.columns[2].InitColumn(82, 117, 4);
                                // Four rows of 34 pixels with 5-pixel gaps, starting at 2, 41, 80
                                // and 119 and ending at 153. These match the 35-pixel-tall keys
                                // that DrawKeypadImages draws at y 1, 40, 79 and 118.
                                this.columns[2].Buttons[0].InitButton(  2,  36, KeyCommands.Key7);
                                this.columns[2].Buttons[1].InitButton( 41, 75, KeyCommands.Key4);
                                this.columns[2].Buttons[2].InitButton( 80,  114, KeyCommands.Key1);
                                this.columns[2].Buttons[3].InitButton(119,  153, KeyCommands.Key0);
                                //8,5,2,.
                                this.columns[3].InitColumn(122, 157, 4);
                                this.columns[3].Buttons[0].InitButton(  2,  36, KeyCommands.Key8);
                                this.columns[3].Buttons[1].InitButton( 41, 75, KeyCommands.Key5);
                                this.columns[3].Buttons[2].InitButton( 80,  114, KeyCommands.Key2);
                                this.columns[3].Buttons[3].InitButton(119,  153, KeyCommands.KeyDecimal);
                                //9,6,3,enter
                                this.columns[4].InitColumn(162, 197, 4);
                                this.columns[4].Buttons[0].InitButton(  2,  36, KeyCommands.Key9);
                                this.columns[4].Buttons[1].InitButton( 41, 75, KeyCommands.Key6);
                                this.columns[4].Buttons[2].InitButton( 80,  114, KeyCommands.Key3);
                                if(App.Settings.RPNMode) {
                                    this.columns[4].Buttons[3].InitButton(119,  153, KeyCommands.KeyEnter);
                                }
                                else {
                                    this.columns[4].Buttons[3].InitButton(119,  153, KeyCommands.KeyEqual);
                                }
                            }
                            break;

                        // Hex digits reuse the Key10 to Key15 commands. DrawKeypadImages labels
                        // Key10's cell a, Key11's b, Key12's c, Key13's d, Key14's e and Key15's
                        // f, so each letter sends its numeric command. These rows start at 2, 27,
                        // 52, 77, 103 and 129, and the last row ends at 154.
                        case Bases.Hex:  // d,e,f  a,b,c  7,8,9  4,5,6  1,2,3  0,.
                            // d, a, 7, 4, 1, 0
                            this.columns[2].InitColumn(82, 117, 6);
                            this.columns[2].Buttons[0].InitButton(  2,  24, KeyCommands.Key13);
                            this.columns[2].Buttons[1].InitButton( 27,  49, KeyCommands.Key10);
                            this.columns[2].Buttons[2].InitButton( 52,  74, KeyCommands.Key7);
                            this.columns[2].Buttons[3].InitButton( 77,  100, KeyCommands.Key4);
                            this.columns[2].Buttons[4].InitButton(103,  126, KeyCommands.Key1);
                            this.columns[2].Buttons[5].InitButton(129,  154, KeyCommands.Key0);
                            // e, b, 8, 5, 2, .
                            this.columns[3].InitColumn(122, 157, 6);
                            this.columns[3].Buttons[0].InitButton(  2,  24, KeyCommands.Key14);
                            this.columns[3].Buttons[1].InitButton( 27,  49, KeyCommands.Key11);
                            this.columns[3].Buttons[2].InitButton( 52,  74, KeyCommands.Key8);
                            this.columns[3].Buttons[3].InitButton( 77,  100, KeyCommands.Key5);
                            this.columns[3].Buttons[4].InitButton(103,  126, KeyCommands.Key2);
                            this.columns[3].Buttons[5].InitButton(129,  154, KeyCommands.KeyDecimal);
                            // f, c, 9, 6, 3, RPN?Enter:=
                            this.columns[4].InitColumn(162, 197, 6);
                            this.columns[4].Buttons[0].InitButton (  2,  24, KeyCommands.Key15);
                            this.columns[4].Buttons[1].InitButton ( 27,  49, KeyCommands.Key12);
                            this.columns[4].Buttons[2].InitButton ( 52,  74, KeyCommands.Key9);
                            this.columns[4].Buttons[3].InitButton ( 77,  100, KeyCommands.Key6);
                            this.columns[4].Buttons[4].InitButton (103,  126, KeyCommands.Key3);
                            if(App.Settings.RPNMode) {
                                this.columns[4].Buttons[5].InitButton(129,  154, KeyCommands.KeyEnter);
                            }
                            else {
                                this.columns[4].Buttons[5].InitButton(129,  154, KeyCommands.KeyEqual);
                            }
                            break;

                    } // end of columns [2]-[4] depending on number base

                    // Column 5:  Backspace, CE, /, *, -, +
                    this.columns[5].InitColumn(202, 237, 6);
                    // Six fixed rows at 2, 28, 54, 80, 106 and 132, independent of the base. They
                    // are exactly the rows of the 16-key decimal face.
                    this.columns[5].Buttons[0].InitButton(  2,  23, KeyCommands.KeyBackspace);         // Backspace
                    this.columns[5].Buttons[1].InitButton( 28,  49, KeyCommands.KeyCE);                // ClearEntry
                    this.columns[5].Buttons[2].InitButton( 54,  75, KeyCommands.KeyDivide);            // /
                    this.columns[5].Buttons[3].InitButton( 80, 101, KeyCommands.KeyMultiply);          // *
                    this.columns[5].Buttons[4].InitButton(106, 127, KeyCommands.KeySubtract);          // -
                    this.columns[5].Buttons[5].InitButton(132, 153, KeyCommands.KeyAdd);               // +

                    break;

                // The mini keypads used to appear on the Unit Conversion tabs, also used on the Bulk Copy
                case KeypadIndex.MiniUnits: // four columns of three
                    // Twelve keys numbered across each row: KeyUnits1 to 4 on top, 5 to 8 in the
                    // middle and 9 to 12 at the bottom. No label is baked into the bitmap; OnPaint
                    // and DrawUnitsOnButtons write the labels from App.Settings.quickPickUnits.
                    this.columns = new KeypadColumn[4];

                    this.columns[0].InitColumn(  4,  49, 3);
                    this.columns[0].Buttons[0].InitButton(3, 18, KeyCommands.KeyUnits1);
                    this.columns[0].Buttons[1].InitButton(21, 36, KeyCommands.KeyUnits5);
                    this.columns[0].Buttons[2].InitButton(39, 54, KeyCommands.KeyUnits9);

                    this.columns[1].InitColumn( 53,  99, 3);
                    this.columns[1].Buttons[0].InitButton(3, 18, KeyCommands.KeyUnits2);
                    this.columns[1].Buttons[1].InitButton(21, 36, KeyCommands.KeyUnits6);
                    this.columns[1].Buttons[2].InitButton(39, 54, KeyCommands.KeyUnits10);

                    this.columns[2].InitColumn(103, 149, 3);
                    this.columns[2].Buttons[0].InitButton(3, 18, KeyCommands.KeyUnits3);
                    this.columns[2].Buttons[1].InitButton(21, 36, KeyCommands.KeyUnits7);
                    this.columns[2].Buttons[2].InitButton(39, 54, KeyCommands.KeyUnits11);

                    this.columns[3].InitColumn(153, 199, 3);
                    this.columns[3].Buttons[0].InitButton(3, 18, KeyCommands.KeyUnits4);
                    this.columns[3].Buttons[1].InitButton(21, 36, KeyCommands.KeyUnits8);
                    this.columns[3].Buttons[2].InitButton(39, 54, KeyCommands.KeyUnits12);
                    break;

                case KeypadIndex.MiniMath:
                    // The same commands and coordinates as Math1, and both are drawn by one shared
                    // case in DrawKeypadImages.
                    this.columns = new KeypadColumn[5];

                    this.columns[0].InitColumn(  3,  39, 3);
                    this.columns[0].Buttons[0].InitButton (3, 18, KeyCommands.KeySquare);
                    this.columns[0].Buttons[1].InitButton (21, 36, KeyCommands.KeySquareRoot);
                    this.columns[0].Buttons[2].InitButton (39, 54, KeyCommands.KeyYToTheXPower);

                    this.columns[1].InitColumn( 43,  79, 3);
                    this.columns[1].Buttons[0].InitButton (3, 18, KeyCommands.KeyLog);
                    this.columns[1].Buttons[1].InitButton (21, 36, KeyCommands.Key10ToTheXPower);
                    this.columns[1].Buttons[2].InitButton (39, 54, KeyCommands.KeyInverse);

                    this.columns[2].InitColumn( 83, 119, 3);
                    this.columns[2].Buttons[0].InitButton (3, 18, KeyCommands.KeyLn);
                    this.columns[2].Buttons[1].InitButton (21, 36, KeyCommands.KeyEToTheXPower);
                    this.columns[2].Buttons[2].InitButton (39, 54, KeyCommands.KeyFactorial);

                    this.columns[3].InitColumn(123, 159, 3);
                    this.columns[3].Buttons[0].InitButton (3, 18, KeyCommands.KeySIN);
                    this.columns[3].Buttons[1].InitButton (21, 36, KeyCommands.KeyCOS);
                    this.columns[3].Buttons[2].InitButton (39, 54, KeyCommands.KeyTAN);

                    this.columns[4].InitColumn(163, 199, 3);
                    this.columns[4].Buttons[0].InitButton (3, 18, KeyCommands.KeyASIN);
                    this.columns[4].Buttons[1].InitButton (21, 36, KeyCommands.KeyACOS);
                    this.columns[4].Buttons[2].InitButton (39, 54, KeyCommands.KeyATAN);
                    break;

                case KeypadIndex.TabMini: // the default mini keypad for the tabs

                    // Both faces below use eight columns of three keys, so the grid never changes
                    // shape and only the commands in the cells differ. Columns are 22 pixels wide
                    // with 3-pixel gaps, starting at x 2, 27, 52, 77, 102, 127, 152 and 177.
                    use16Keys = false;
                    try {
                        //if unit != null - this call assumes the defvalues are loaded
                        if (App.Settings.Use16KeyEntryMode) {
                            if (!App.MainDisplay.XValue.DisplayAsDecimal) {
                                if (App.MainDisplay.XValue.UnitDefinition.Symbol == "ft") {
                                    use16Keys = true;
                                }
                            }
                        }
                    } catch {
                    }

                    // In sixteenths mode the digits and Key10 to Key15 fill the first six columns.
                    // The sign, EEX, swap, roll-down, percent and pi keys of the ordinary face are
                    // absent.
                    if (use16Keys) {

                        // 11, 5, .
                        this.columns = new KeypadColumn[8];
                        this.columns[0].InitColumn( 2, 24, 3);
                        this.columns[0].Buttons[0].InitButton (3, 18, KeyCommands.Key11);
                        this.columns[0].Buttons[1].InitButton (21, 36, KeyCommands.Key5);
                        this.columns[0].Buttons[2].InitButton (39, 54, KeyCommands.KeyDecimal);

                        // 12, 6, 0
                        this.columns[1].InitColumn(27, 49, 3);
                        this.columns[1].Buttons[0].InitButton (3, 18, KeyCommands.Key12);
                        this.columns[1].Buttons[1].InitButton (21, 36, KeyCommands.Key6);
                        this.columns[1].Buttons[2].InitButton (39, 54, KeyCommands.Key0);

                        // 13, 7, 1
                        this.columns[2].InitColumn( 52,  74, 3);
                        this.columns[2].Buttons[0].InitButton (3, 18, KeyCommands.Key13);
                        this.columns[2].Buttons[1].InitButton (21, 36, KeyCommands.Key7);
                        this.columns[2].Buttons[2].InitButton (39, 54, KeyCommands.Key1);

                        // 14, 8, 2
                        this.columns[3].InitColumn( 77,  99, 3);
                        this.columns[3].Buttons[0].InitButton (3, 18, KeyCommands.Key14);
                        this.columns[3].Buttons[1].InitButton (21, 36, KeyCommands.Key8);
                        this.columns[3].Buttons[2].InitButton (39, 54, KeyCommands.Key2);

                        // 15, 9, 3
                        this.columns[4].InitColumn( 102,  124, 3);
                        this.columns[4].Buttons[0].InitButton (3, 18, KeyCommands.Key15);
                        this.columns[4].Buttons[1].InitButton (21, 36, KeyCommands.Key9);
                        this.columns[4].Buttons[2].InitButton (39, 54, KeyCommands.Key3);

                        // Enter, 10, 4
                        this.columns[5].InitColumn(127, 149, 3);
                        if (App.Settings.RPNMode) {
                            this.columns[5].Buttons[0].InitButton (3, 18, KeyCommands.KeyEnter);
                        } else {
                            this.columns[5].Buttons[0].InitButton (3, 18, KeyCommands.KeyEqual);
                        }
                        this.columns[5].Buttons[1].InitButton (21, 36, KeyCommands.Key10);
                        this.columns[5].Buttons[2].InitButton (39, 54, KeyCommands.Key4);

                        // CLR key and MathOps
                        this.columns[6].InitColumn(152, 174, 3);
                        this.columns[6].Buttons[0].InitButton ( 3, 18, KeyCommands.KeyCE);
                        this.columns[6].Buttons[1].InitButton (21, 36, KeyCommands.KeyMultiply);
                        this.columns[6].Buttons[2].InitButton (39, 54, KeyCommands.KeyDivide);

                        this.columns[7].InitColumn(177, 199, 3);
                        this.columns[7].Buttons[0].InitButton (3, 18, KeyCommands.KeyBackspace);
                        this.columns[7].Buttons[1].InitButton (21, 36, KeyCommands.KeyAdd);
                        this.columns[7].Buttons[2].InitButton (39, 54, KeyCommands.KeySubtract);

                    } else {
                        // The ordinary digits sit in columns 2 to 4 as 7 8 9 over 4 5 6 over 1 2
                        // 3. The decimal key and 0 sit to their left in the bottom row, and the
                        // entry key is at the bottom of column 5.
                        this.columns = new KeypadColumn[8];
                        this.columns[0].InitColumn( 2, 24, 3);
                        this.columns[0].Buttons[0].InitButton (3, 18, KeyCommands.KeyToggleSign);    // plus/minus
                        this.columns[0].Buttons[1].InitButton (21, 36, KeyCommands.KeyEEX);          // EEX
                        this.columns[0].Buttons[2].InitButton (39, 54, KeyCommands.KeyDecimal);

                        // Swap, Roll Down, 0
                        this.columns[1].InitColumn(27, 49, 3);
                        this.columns[1].Buttons[0].InitButton (3, 18, KeyCommands.KeySwapXandY);
                        this.columns[1].Buttons[1].InitButton (21, 36, KeyCommands.KeyRollStackDown);
                        this.columns[1].Buttons[2].InitButton (39, 54, KeyCommands.Key0);

                        // 7,4,1
                        this.columns[2].InitColumn( 52,  74, 3);
                        this.columns[2].Buttons[0].InitButton (3, 18, KeyCommands.Key7);
                        this.columns[2].Buttons[1].InitButton (21, 36, KeyCommands.Key4);
                        this.columns[2].Buttons[2].InitButton (39, 54, KeyCommands.Key1);

                        // 8,5,2
                        this.columns[3].InitColumn( 77,  99, 3);
                        this.columns[3].Buttons[0].InitButton (3, 18, KeyCommands.Key8);
                        this.columns[3].Buttons[1].InitButton (21, 36, KeyCommands.Key5);
                        this.columns[3].Buttons[2].InitButton (39, 54, KeyCommands.Key2);

                        // 9,6,3
                        this.columns[4].InitColumn( 102,  124, 3);
                        this.columns[4].Buttons[0].InitButton (3, 18, KeyCommands.Key9);
                        this.columns[4].Buttons[1].InitButton (21, 36, KeyCommands.Key6);
                        this.columns[4].Buttons[2].InitButton (39, 54, KeyCommands.Key3);

                        // Subtract, Add, Enter
                        this.columns[5].InitColumn(127, 149, 3);
                        this.columns[5].Buttons[0].InitButton (3, 18, KeyCommands.KeySubtract);
                        this.columns[5].Buttons[1].InitButton (21, 36, KeyCommands.KeyAdd);
                        if(App.Settings.RPNMode) {
                            this.columns[5].Buttons[2].InitButton (39, 54, KeyCommands.KeyEnter);
                        }
                        else {
                            this.columns[5].Buttons[2].InitButton (39, 54, KeyCommands.KeyEqual);
                        }

                        // MathOps and percent
                        this.columns[6].InitColumn(152, 174, 3);
                        this.columns[6].Buttons[0].InitButton (3, 18, KeyCommands.KeyDivide);
                        this.columns[6].Buttons[1].InitButton (21, 36, KeyCommands.KeyMultiply);
                        this.columns[6].Buttons[2].InitButton (39, 54, KeyCommands.KeyPercent);

                        this.columns[7].InitColumn(177, 199, 3);
                        this.columns[7].Buttons[0].InitButton (3, 18, KeyCommands.KeyBackspace);
                        this.columns[7].Buttons[1].InitButton (21, 36, KeyCommands.KeyCE);
                        this.columns[7].Buttons[2].InitButton (39, 54, KeyCommands.KeyPI);
                    }
                    break;

            }  // end of switch layout type
        } // end of LoadKeypad();



        /// <summary>
        /// Overridden OnPaint event updates display with the keyboard and current unit definitions.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {

            // While a key is held, only pressedRect is copied from kpPressed at the same position;
            // OnMouseDown invalidates just that rectangle. With no key held, the whole normal
            // image is drawn at the origin, and the system clips it to the invalidated region.
            // That is how the invalidate in OnMouseUp restores a released key.
            if(lastKeyPressed != KeyCommands.KeyNone) {
                e.Graphics.DrawImage(kpPressed, pressedRect, pressedRect, System.Drawing.GraphicsUnit.Pixel);
            }
            else {
                e.Graphics.DrawImage(kpImage, 0, 0);
            }
            // Unit labels are drawn over the bitmap at each paint. They are white on the held key
            // and black on the others, and they are read from App.Settings.quickPickUnits rather
            // than baked into the image.
            if(this.keypadIndex == KeypadIndex.MiniUnits) {
                if(lastKeyPressed != KeyCommands.KeyNone) {
                    int index =  App.GetUnitButtonIndex(lastKeyPressed) ; // some index 0-11
                    string unitBtn = App.Settings.quickPickUnits[index];  // some symbol (i.e. "mph")

                    // Labels longer than six characters switch to the smaller font, and labels
                    // longer than eight are cut to their first eight. Example: "mph" is drawn as
                    // it is in UnitButton; a nine-letter symbol such as "kilometer" becomes
                    // "kilomete" in UnitButtonSmall.
                    if(unitBtn.Length > 6) {
                        if(unitBtn.Length > 8) {
                            unitBtn = unitBtn.Substring(0,8);
                        }
                        DrawText.DrawString(e.Graphics, unitBtn, App.Fonts.UnitButtonSmall, App.Brushes.White, pressedRect,
                                        ContentAlignment.MiddleCenter, false, true);
                    } else {
                        DrawText.DrawString(e.Graphics, unitBtn, App.Fonts.UnitButton, App.Brushes.White, pressedRect,
                                        ContentAlignment.MiddleCenter, false, true);
                    }
                }
                else {
                    // no unit key pressed, re-draw all unit labels
                    DrawUnitsOnButtons(e.Graphics);
                }
            }
            // Drawn after the keypad so it sits on top, in an 18-pixel strip at the top indented 4
            // pixels. An empty Text draws nothing.
            if(base.Text.Length > 0)
                e.Graphics.DrawString(base.Text, App.Fonts.Label, App.Brushes.White, new Rectangle(4, 0, Width, 18));

            // Calling the base last raises the Paint event after the keypad has been drawn, so any
            // Paint handler draws over it.
            base.OnPaint(e);
        }

        /// <summary>
        /// Walks every button of every column and draws its quick-pick unit label centred in a box
        /// built from the column's x bounds and the button's y bounds. It acts only for MiniUnits,
        /// the one layout whose buttons all carry KeyUnits commands.
        /// </summary>
        private void DrawUnitsOnButtons(System.Drawing.Graphics graphics) {
            if(this.keypadIndex == KeypadIndex.MiniUnits) {
                for(int i = 0; i < columns.Length; i++) {
                    Rectangle rect;
                    KeypadColumn column = columns[i];

                    for(int j = 0; j < column.Buttons.Length; j++) {
                        KeypadButton btn = column.Buttons[j];

                        // Example: the top-left key has column bounds 4 to 49 and rows 3 to 18,
                        // giving a box at (4, 3) that is 45 wide and 15 tall.
                        rect = new Rectangle(column.left, btn.top, column.right - column.left, btn.bottom - btn.top);
                        int index =  App.GetUnitButtonIndex(btn.keyID) ; // some index 0-11
                        string unitBtn = App.Settings.quickPickUnits[index];  // some symbol (i.e. "mph")
                        // The same six- and eight-character rule as the held-key path in OnPaint,
                        // so a label keeps its font and text when its key is pressed.
                        if(unitBtn.Length > 6) {
                            if(unitBtn.Length > 8) {
                                unitBtn = unitBtn.Substring(0,8);
                            }
                            DrawText.DrawString(graphics, unitBtn, App.Fonts.UnitButtonSmall, App.Brushes.Black, rect,
                                ContentAlignment.MiddleCenter, false, true);
                        } else {
                            DrawText.DrawString(graphics, unitBtn, App.Fonts.UnitButton, App.Brushes.Black, rect,
                                ContentAlignment.MiddleCenter, false, true);
                        }
                    }
                }
            }
        }

     	/// <summary> This event is raised when the Mouse is down; it takes the focus and records the key
        /// under the mouse, then redraws that key as pressed.
	 	/// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            // Focus is requested first, and the press is handled only if the control has focus
            // afterwards. If focus cannot be taken, no key is recorded, nothing is redrawn and the
            // MouseDown event is not raised.
            if(!Focused) {
                Focus();
            }
            // in case I got a MouseDown before anyone else
            if(Focused) {

                // search the array to find the one that the mouse clicked.
                lastKeyPressed = GetKeyPressed(e.X, e.Y);
                // A press outside every button gives KeyNone and leaves the display alone.
                // Otherwise the pressed area is saved to lastRect and only that area is
                // invalidated, so OnPaint draws the pressed look for that one key.
                if(lastKeyPressed != KeyCommands.KeyNone) {
                    lastRect = pressedRect;
                    base.Invalidate(pressedRect);
                }
                base.OnMouseDown(e);
            }
        }

        /// <summary> Handle Mouse button up message. </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            // Ignored unless focused, like OnMouseDown. A command fires only when the release
            // lands on the key that was pressed. Pressing 7 and releasing over 8 or over empty
            // space sends nothing, though the key is still redrawn as released.
            if(Focused) {
                if(lastKeyPressed != KeyCommands.KeyNone) {
                    if(lastKeyPressed == GetKeyPressed(e.X, e.Y)) {
                        // The event carries the key together with the release position, not the
                        // press position.
                        ImageKeypadEventArgs ikpe = new ImageKeypadEventArgs(lastKeyPressed, e.X, e.Y);
                        OnKeypressed(ikpe);
                    }
                    lastKeyPressed = KeyCommands.KeyNone;       // Also used for right mouse
                    // Invalidate to prevent leaving the unit button pressed
                    base.Invalidate(lastRect);
                }
                else {
                    // When the press did not start on a key, the release still raises
                    // KeypadKeyPressed, with KeyNone as the command and the release position.
                    // Handlers therefore have to expect KeyNone.
                    ImageKeypadEventArgs ikpe = new ImageKeypadEventArgs(lastKeyPressed, e.X, e.Y);
                    OnKeypressed(ikpe);
                }
                // The base MouseUp event is raised after the keypad event, and only while focused.
                base.OnMouseUp(e);
            }
        }

        /// <summary> This event is raised when the KeypadKeyPressed event is fired, after the LastKeyPressed and Location
        /// parameters are set.
        /// </summary>
        public event ImageKeypadEventHandler KeypadKeyPressed;

        /// <summary>
        /// Fires the event and allows the handler to receive the KeyCommand and mouse x,y where the click happened.
        /// </summary>
        /// <param name="e">ImageKeypadEventArgs includes the command and the screen coordinates where the action happened.</param>
        protected virtual void OnKeypressed(ImageKeypadEventArgs e) {
            // Raises the event with this control as sender, and does nothing when no handler is
            // attached. Derived classes can override this to act on a key before or instead of
            // raising the event.
            if(KeypadKeyPressed != null)
                KeypadKeyPressed(this, e);
        }

        /// <summary> Draw the keypad images (normal and pressed) for the current keypad type.
        /// </summary>
        private void DrawKeypadImages() {
            // Cleared first, for the same reason as in LoadKeypad. Only the decimal main keypad
            // and TabMini may set it again below.
            use16Keys = false;

            // Stays null for a keypad type with no case below, so the previous bitmaps are kept
            // unchanged, or stay null on first use.
            DrawKeypad dk = null;
            switch(this.keypadIndex) {
                case KeypadIndex.Solver:         // Fix-Diag equation keypad
                    // The pick-solver key and the toggle key are drawn from image pairs in
                    // App.Images; the other five are text keys on one row at y 17, 16 pixels tall.
                    dk = new  DrawKeypad(240, 34, 1, Color.White, Color.FromArgb(100, 100, 100), Color.FromArgb(250, 250, 230), false, 16, Color.FromArgb(112,134,185));
                    dk.FontBold = false;
                    dk.DrawButton(App.Images.SolverDD, App.Images.SolverDDPressed, 1, 17, 33, 16, Color.Black, Color.FromArgb(255, 129, 14)); // Pick Solver

                    dk.DrawButton("Fix",           38,  17,  24, 16, Color.Black, Color.FromArgb(255, 129, 14), false);
                    dk.DrawButton("Recall",        66,  17,  36, 16, Color.Black, Color.FromArgb(255, 129, 14), false);
                    dk.DrawButton("Convert",      106,  17,  46, 16, Color.Black, Color.FromArgb(255, 129, 14), false);
                    dk.DrawButton("Diagram",      156,  17,  47, 16, Color.Black, Color.FromArgb(255, 129, 14), false);
                    dk.DrawButton("Clear",        207,  17,  32, 16, Color.Black, Color.FromArgb(255, 129, 14), false);

                    // toggle keypad button
                    dk.DrawButton(App.Images.MiniUp, App.Images.MiniDown, 205,  1);

                    break;

                case KeypadIndex.Memory:         // Memories keypad
                    // Drawn like Tape except for colour: black on green here, white on blue for
                    // Tape. LoadKeypad gives both the same hit layout.
                    dk = new  DrawKeypad(240, 34, 1, Color.White, Color.FromArgb(100, 100, 100), Color.FromArgb(250, 250, 230), false, 16, Color.FromArgb(112,134,185));
                    dk.FontBold = false;
                    dk.DrawButton("Recall",        4,  17,  38, 16, Color.Black, Color.FromArgb(0, 255, 0), false);
                    dk.DrawButton("Convert",      46,  17,  49, 16, Color.Black, Color.FromArgb(0, 255, 0), false);
                    dk.DrawButton("Clear",        99,  17,  34, 16, Color.Black, Color.FromArgb(0, 255, 0), false);

                    // toggle keypad button
                    dk.DrawButton(App.Images.MiniUp, App.Images.MiniDown, 205,  1);
                    break;

                case KeypadIndex.Tape:         // Tape keypad
                    dk = new  DrawKeypad(240, 34, 1, Color.White, Color.FromArgb(100, 100, 100), Color.FromArgb(250, 250, 230), false, 16, Color.FromArgb(112,134,185));
                    dk.FontBold = false;
                    dk.DrawButton("Recall",        4,  17,  38, 16, Color.White, Color.Blue, false);
                    dk.DrawButton("Convert",      46,  17,  49, 16, Color.White, Color.Blue, false);
                    dk.DrawButton("Clear",        99,  17,  34, 16, Color.White, Color.Blue, false);

                    // toggle keypad button
                    dk.DrawButton(App.Images.MiniUp, App.Images.MiniDown, 205,  1);
                    break;

                case KeypadIndex.Estimator:      // EpsEstimator keypad
                    // Store, Recall, Convert, Defaults and Clear share one text colour and one
                    // background colour, all at row 17 and 16 pixels tall. The pick key uses the
                    // estimator image pair.
                    dk = new  DrawKeypad(240, 34, 1, Color.White, Color.FromArgb(100, 100, 100), Color.FromArgb(250, 250, 230), false, 16,Color.FromArgb(112,134,185));
                    dk.FontBold = false;
                    dk.DrawButton(App.Images.EstimatorDD, App.Images.EstimatorDDPressed, 2, 17, 31, 16, Color.Black, Color.FromArgb(225, 201, 173)); // Pick Solver (squished)
                    dk.DrawButton("Store",       37,  17, 36,  16, Color.FromArgb(15, 18, 146), Color.FromArgb(225, 201, 173), false);
                    dk.DrawButton("Recall",      77,  17, 34,  16, Color.FromArgb(15, 18, 146), Color.FromArgb(225, 201, 173), false);
                    dk.DrawButton("Convert",    116,  17, 40,  16, Color.FromArgb(15, 18, 146), Color.FromArgb(225, 201, 173), false);
                    dk.DrawButton("Defaults",   160,  17, 42,  16, Color.FromArgb(15, 18, 146), Color.FromArgb(225, 201, 173), false);
                    dk.DrawButton("Clear",      205,  17, 33,  16, Color.FromArgb(15, 18, 146), Color.FromArgb(225, 201, 173), false);
                    // toggle keypad button
                    dk.DrawButton(App.Images.MiniUp, App.Images.MiniDown, 205,  1);
                    break;

                case KeypadIndex.TabsOptionsHelp:  // Options and Help buttons
                    // Two image-pair keys at x 6 and 29, matching the hit columns that start at 6
                    // and 29 in LoadKeypad.
                    dk = new  DrawKeypad(52, 21, 1, Color.White, Color.Black, Color.White, false, 1, Color.Black);
                    dk.DrawButton(App.Images.Options, App.Images.OptionsPressed 	,  6,  2);
                    dk.DrawButton(App.Images.Help   , App.Images.HelpPressed    	, 29,  2);
                    break;

                case KeypadIndex.PopupDialog:
                    dk = new  DrawKeypad(230, 23, 1, Color.FromArgb(112, 134, 185) , Color.Black, Color.White, false, 0, Color.White);
                    dk.DrawButton(App.Images.Ok   , App.Images.OkPressed 	,210,  1);
                    break;


                case KeypadIndex.MainKeypadWithTabs: // this is the full size keypad that was created to shorten the calculator window
                    // Column x positions 2, 42, 82, 122, 162 and 202 match the starts of the six
                    // hit columns in LoadKeypad. The fixed function keys are 36 by 19 and step 22
                    // pixels down from y 1, so their seven rows start at 1, 23, 45, 67, 89, 111
                    // and 133.
                    dk = new  DrawKeypad(240, 155, 1, Color.White, Color.FromArgb(100, 100, 100), Color.FromArgb(250, 250, 230), false, 0, Color.White);

                    dk.DrawButton(App.Images.SolverDD, App.Images.SolverDDPressed, 2,  1,  36, 19, Color.Black, Color.FromArgb(255, 129, 44));  // Solver
                    dk.DrawButton("SET",           2,  23,  36, 19, Color.Black, Color.FromArgb(255, 129, 44), false);
                    dk.DrawButton("RCL",           2,  45,  36, 19, Color.Black, Color.FromArgb(255, 129, 44), false);

                    dk.DrawButton("MEM",           2,  67,  36, 19, Color.Black, Color.FromArgb(  0, 255,   0), false);
                    dk.DrawButton("RCL",           2,  89,  36, 19, Color.Black, Color.FromArgb(  0, 255,   0), false);
                    dk.DrawButton("M+",            2, 111,  36, 19, Color.Black, Color.FromArgb(  0, 255,   0), false);
                    dk.DrawButton("M-",            2, 133,  36, 19, Color.Black, Color.FromArgb(  0, 255,   0), false);

                    dk.DrawButton(App.Images.EstimatorStore, App.Images.EstimatorStorePressed, 42,  1,  36, 19, Color.Black, Color.FromArgb(225, 201, 173)); // Store
                    dk.DrawButton("CHS",          42, 23,  36, 19, Color.Black, Color.FromArgb(179, 214, 214), false);
                    dk.DrawButton("EEX",          42, 45,  36, 19, Color.Black, Color.FromArgb(179, 214, 214), false);
                    dk.DrawButton(App.Images.SwapXandY, App.Images.SwapXandYPressed,   42, 67,  36, 19, Color.Black, Color.FromArgb(179, 214, 214));
                    dk.DrawButton(App.Images.RollDown , App.Images.RollDownPressed,     42, 89,  36, 19, Color.Black, Color.FromArgb(179, 214, 214));
                    dk.DrawButton("%",            42,111,  36, 19, Color.Black, Color.FromArgb(179, 214, 214), false);
                    dk.DrawButton(App.Images.Pi            , App.Images.PiPressed,      42,133,  36, 19, Color.Black, Color.FromArgb(179, 214, 214));

                    // This must follow the same base and mode choices as LoadKeypad, case for
                    // case; otherwise the labels shown would not match the commands under them.
                    switch(currentBase) {
                        case Bases.Bin:  // ( 0 , 1 , = )
                            // Binary keys are 151 pixels tall, matching the single full-height
                            // button per column in LoadKeypad.
                            dk.DrawButton("0",        82,  2, 35, 151, Color.White, Color.Black, true);
                            dk.DrawButton("1",       122,  2, 35, 151, Color.White, Color.Black, true);
                            if(App.Settings.RPNMode)
                                dk.DrawButton("Enter",   162,  2, 35, 151, Color.Yellow, Color.Blue, false);
                            else
                                dk.DrawButton("=",       162,  2, 35, 151, Color.Yellow, Color.Blue, true);
                            break;

                        case Bases.Oct:  //       (  5,  2,  0 , 6, 3, 1 , 7, 4, = )
                            // Octal keys are 48 pixels tall at y 1, 53 and 105, matching
                            // LoadKeypad's rows 3 to 50, 54 to 101 and 105 to 153.
                            dk.DrawButton("5",        82,    1, 35, 48, Color.White,  Color.Black, true);
                            dk.DrawButton("2",        82,   53, 35, 48, Color.White,  Color.Black, true);
                            dk.DrawButton("0",        82,  105, 35, 48, Color.White,  Color.Black, true);

                            dk.DrawButton("6",       122,    1, 35, 48, Color.White,  Color.Black, true);
                            dk.DrawButton("3",       122,   53, 35, 48, Color.White,  Color.Black, true);
                            dk.DrawButton("1",       122,  105, 35, 48, Color.White,  Color.Black, true);

                            dk.DrawButton("7",       162,    1, 35, 48, Color.White,  Color.Black, true);
                            dk.DrawButton("4",       162,   53, 35, 48, Color.White,  Color.Black, true);
                            if(App.Settings.RPNMode)
                                dk.DrawButton("Enter",   162,  105, 35, 48, Color.Yellow, Color.Blue, false);
                            else
                                dk.DrawButton("=",       162,  105, 35, 48, Color.Yellow, Color.Blue, true);
                            break;


                        case Bases.Dec:
                            // Decimal with 16ths
                            use16Keys = false;
                            // The same sixteenths test as in LoadKeypad; any exception leaves the
                            // ordinary decimal face.
                            try {
                                //if unit != null - this call assumes the defvalues are loaded
                                if (App.Settings.Use16KeyEntryMode) {
                                    if (!App.MainDisplay.XValue.DisplayAsDecimal) {
                                        if (App.MainDisplay.XValue.UnitDefinition.Symbol == "ft") {
                                            use16Keys = true;
                                        }
                                    }
                                }
                            } catch {
                            }
                            if (use16Keys) {
                                dk.DrawButton("13",        82,   1, 36, 22, Color.White, Color.Black, false);
                                dk.DrawButton("10",        82,  27, 36, 22, Color.White, Color.Black, false);
                                dk.DrawButton("7",         82,  53, 36, 22, Color.White, Color.Black, false);
                                dk.DrawButton("4",         82,  79, 36, 22, Color.White, Color.Black, false);
                                dk.DrawButton("1",         82, 105, 36, 22, Color.White, Color.Black, false);
                                dk.DrawButton("0",         82, 131, 36, 22, Color.White, Color.Black, false);

                                dk.DrawButton("14",       122,   1, 35, 22, Color.White, Color.Black, false);
                                dk.DrawButton("11",       122,  27, 35, 22, Color.White, Color.Black, false);
                                dk.DrawButton("8",        122,  53, 35, 22, Color.White, Color.Black, false);
                                dk.DrawButton("5",        122,  79, 35, 22, Color.White, Color.Black, false);
                                dk.DrawButton("2",        122, 105, 35, 22, Color.White, Color.Black, false);
                                // App.NumberDecimalSeparator supplies the label, so the key shows
                                // the current separator while its command stays KeyDecimal.
                                dk.DrawButton(App.NumberDecimalSeparator, 122, 131, 35, 22, Color.White, Color.Black, true);

                                dk.DrawButton("15",      162,   1, 35, 22, Color.White, Color.Black, false);
                                dk.DrawButton("12",      162,  27, 35, 22, Color.White, Color.Black, false);
                                dk.DrawButton("9",       162,  53, 35, 22, Color.White, Color.Black, false);
                                dk.DrawButton("6",       162,  79, 35, 22, Color.White, Color.Black, false);
                                dk.DrawButton("3",       162, 105, 35, 22, Color.White, Color.Black, false);
                                if(App.Settings.RPNMode)
                                    dk.DrawButton("Enter",   162, 131, 35, 22, Color.Yellow, Color.Blue, false);
                                else
                                    dk.DrawButton("=",       162, 131, 35, 22, Color.Yellow, Color.Blue, true);
                            }
                            else {
                                dk.DrawButton("7",        82,  1, 36, 35, Color.White, Color.Black, true);
                                dk.DrawButton("4",        82, 40, 36, 35, Color.White, Color.Black, true);
                                dk.DrawButton("1",        82, 79, 36, 35, Color.White, Color.Black, true);
                                dk.DrawButton("0",        82,118, 36, 35, Color.White, Color.Black, true);

                                dk.DrawButton("8",       122,  1, 36, 35, Color.White, Color.Black, true);
                                dk.DrawButton("5",       122, 40, 36, 35, Color.White, Color.Black, true);
                                dk.DrawButton("2",       122, 79, 36, 35, Color.White, Color.Black, true);
                                dk.DrawButton(App.NumberDecimalSeparator, 122,118, 36, 35, Color.White, Color.Black, true);

                                dk.DrawButton("9",       162,  1, 36, 35, Color.White, Color.Black, true);
                                dk.DrawButton("6",       162, 40, 36, 35, Color.White, Color.Black, true);
                                dk.DrawButton("3",       162, 79, 36, 35, Color.White, Color.Black, true);
                                if(App.Settings.RPNMode)
                                    dk.DrawButton("Enter",   162,118, 36, 35, Color.Yellow, Color.Blue, false);
                                else
                                    dk.DrawButton("=",       162,118, 36, 35, Color.Yellow, Color.Blue, true);
                            }
                            break;

                        case Bases.Hex:  //     ( d, a, 7, 4, 1, 0 , e, b, 8, 5, 2, . , f, c, 9, 6, 3, = )
                            // The letters are drawn in the cells whose commands are Key10 to Key15
                            // in LoadKeypad, and the decimal separator key also appears in hex.
                            dk.DrawButton("d",        82,  1, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("a",        82, 27, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("7",        82, 53, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("4",        82, 79, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("1",        82,105, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("0",        82,131, 35, 23, Color.White, Color.Black, false);

                            dk.DrawButton("e",       122,  1, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("b",       122, 27, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("8",       122, 53, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("5",       122, 79, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("2",       122,105, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton(App.NumberDecimalSeparator,  122,131, 35, 23, Color.White, Color.Black, false);

                            dk.DrawButton("f",       162,  1, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("c",       162, 27, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("9",       162, 53, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("6",       162, 79, 35, 23, Color.White, Color.Black, false);
                            dk.DrawButton("3",       162,105, 35, 23, Color.White, Color.Black, false);
                            if(App.Settings.RPNMode)
                                dk.DrawButton("Enter",   162,131, 35, 23, Color.Yellow, Color.Blue, false);
                            else
                                dk.DrawButton("=",       162,131, 35, 23, Color.Yellow, Color.Blue, true);
                            break;

                    }

                    // The operator column is common to every base: backspace as an image pair, CLR
                    // for clear entry, and the four arithmetic operators in yellow on blue, like
                    // the entry key.
                    dk.DrawButton(App.Images.Backspace, App.Images.BackspacePressed,   202,   1,  36, 22, Color.Black, Color.FromArgb(216, 216, 152));  // Backspace
                    dk.DrawButton("CLR",          202,  27,  36, 22, Color.Black, Color.FromArgb(216, 216, 152), false);  // Clear Entry
                    dk.DrawButton("÷",            202,  53,  36, 22, Color.Yellow, Color.Blue, true);     // Divide key
                    dk.DrawButton("×",            202,  79,  36, 22, Color.Yellow, Color.Blue, true);     // Multiply key
                    dk.DrawButton("–",            202, 105,  36, 22, Color.Yellow, Color.Blue, true);     // Subtract key
                    dk.DrawButton("+",            202, 131,  36, 22, Color.Yellow, Color.Blue, true);     // Plus key

                    break;


                case KeypadIndex.MiniUnits:
                    // Only blank key faces are drawn: three rows at y 3, 21 and 39 and four
                    // columns at x 3, 53, 103 and 153, each 47 by 16.
                    dk = new DrawKeypad(203, 59, 1.0, Color.FromArgb(255,247,213), Color.White,         Color.FromArgb(100, 100, 100), true, 0, Color.White);

                    dk.DrawButton(3,   3,  47, 16, Color.FromArgb(246, 248, 255));
                    dk.DrawButton(53,  3,  47, 16, Color.FromArgb(246, 248, 255));
                    dk.DrawButton(103, 3,  47, 16, Color.FromArgb(246, 248, 255));
                    dk.DrawButton(153, 3,  47, 16, Color.FromArgb(246, 248, 255));

                    dk.DrawButton(3,  21,  47, 16, Color.FromArgb(246, 248, 255));
                    dk.DrawButton(53, 21,  47, 16, Color.FromArgb(246, 248, 255));
                    dk.DrawButton(103,21,  47, 16, Color.FromArgb(246, 248, 255));
                    dk.DrawButton(153,21,  47, 16, Color.FromArgb(246, 248, 255));

                    dk.DrawButton(3,  39,  47, 16, Color.FromArgb(246, 248, 255));
                    dk.DrawButton(53, 39,  47, 16, Color.FromArgb(246, 248, 255));
                    dk.DrawButton(103,39,  47, 16, Color.FromArgb(246, 248, 255));
                    dk.DrawButton(153,39,  47, 16, Color.FromArgb(246, 248, 255));
                    // unit labels are drawn in OnPaint
                    break;

                case KeypadIndex.MiniMath:   // the same keys and grid as Math1
                case KeypadIndex.Math1:
                    // MiniMath falls through to this case, so any change to this drawing changes
                    // both keypads.
                    dk = new DrawKeypad(203, 59, 1.0, Color.FromArgb(255,247,213), Color.White,         Color.FromArgb(100, 100, 100), true, 0, Color.White);
                    // column 1
                    dk.DrawButton("x^2^",      3,   3,  37, 16, Color.Black, Color.Yellow, false); // square
                    dk.DrawButton(App.Images.SquareRoot, App.Images.SquareRootPressed,  3,  21,  37, 16, Color.Black, Color.Yellow);   // square root
                    dk.DrawButton("y^x^",      3,  39,  37, 16, Color.Black, Color.Yellow, false); // y^x

                    // column 2
                    dk.DrawButton("LOG",      43,   3,  37, 16, Color.Black, Color.FromArgb(245,  42, 245), false); // base10 log
                    dk.DrawButton("10^x^",    43,  21,  37, 16, Color.Black, Color.FromArgb(245,  42, 245), false); // 10^x
                    dk.DrawButton("1/x",      43,  39,  37, 16, Color.Black, Color.FromArgb(125, 167, 217), false); // reciprocal

                    // column 3
                    dk.DrawButton("LN",       83,   3,  37, 16, Color.Black, Color.FromArgb(245,  42, 245), false); // ln
                    dk.DrawButton("e^x^",     83,  21,  37, 16, Color.Black, Color.FromArgb(245,  42, 245), false); // e^x
                    dk.DrawButton("x !",      83,  39,  37, 16, Color.Black, Color.FromArgb(130, 202, 156), false); // factorial

                    // column 4
                    dk.DrawButton("sin",     123,   3,  37, 16, Color.Black, Color.FromArgb(255,  64,  64), false);
                    dk.DrawButton("cos",     123,  21,  37, 16, Color.Black, Color.FromArgb(255,  64,  64), false);
                    dk.DrawButton("tan",     123,  39,  37, 16, Color.Black, Color.FromArgb(255,  64,  64), false);

                    // column 5
                    dk.DrawButton("asin",    163,   3,  37, 16, Color.Black, Color.FromArgb(255,  64,  64), false);
                    dk.DrawButton("acos",    163,  21,  37, 16, Color.Black, Color.FromArgb(255,  64,  64), false);
                    dk.DrawButton("atan",    163,  39,  37, 16, Color.Black, Color.FromArgb(255,  64,  64), false);
                    break;

                case KeypadIndex.TabMini:        //  Keys for unit conversion tabs (keypad on tab)

                    use16Keys = false;
                    // The same sixteenths test as in LoadKeypad's TabMini case decides which of
                    // the two faces below is drawn.
                    try {
                        //if unit != null - this call assumes the defvalues are loaded
                        if (App.Settings.Use16KeyEntryMode) {
                            if (!App.MainDisplay.XValue.DisplayAsDecimal) {
                                if (App.MainDisplay.XValue.UnitDefinition.Symbol == "ft") {
                                    use16Keys = true;
                                }
                            }
                        }
                    } catch {
                    }

                    if (use16Keys) {
                        // Both faces create the DrawKeypad with identical arguments; only the keys
                        // drawn afterwards differ.
                        dk = new DrawKeypad(203, 59, 1, Color.FromArgb(255,247,213), Color.FromArgb(100, 100, 100), Color.FromArgb(250, 250, 250), true, 0, Color.White);

                        // 11, 5, .
                        dk.DrawButton("11",           2,   3,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("5",            2,  21,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton(App.NumberDecimalSeparator, 2,  39,  23, 16, Color.White, Color.Black, false);

                        // 12, 6, 0
                        dk.DrawButton("12",          27,   3,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("6",           27,  21,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("0",           27,  39,  23, 16, Color.White, Color.Black, false);

                        // 13, 7, 1
                        dk.DrawButton("13",          52,   3,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("7",           52,  21,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("1",           52,  39,  23, 16, Color.White, Color.Black, false);

                        // 14, 8, 2
                        dk.DrawButton("14",          77,   3,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("8",           77,  21,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("2",           77,  39,  23, 16, Color.White, Color.Black, false);

                        // 15, 9, 3
                        dk.DrawButton("15",         102,   3,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("9",          102,  21,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("3",          102,  39,  23, 16, Color.White, Color.Black, false);

                        // Enter, 10, 4
                        if(App.Settings.RPNMode)
                            dk.DrawButton("Ent",    127,   3,  23, 16, Color.Yellow, Color.Blue, false);
                        else
                            dk.DrawButton("=",      127,   3,  23, 16, Color.Yellow, Color.Blue, false);
                        dk.DrawButton("10",         127,  21,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("4",          127,  39,  23, 16, Color.White, Color.Black, false);

                        // CLR, *, /
                        dk.DrawButton("CLR",        152,   3,  23, 16, Color.Black, Color.FromArgb(216, 212, 152), false);
                        dk.DrawButton("×",          152,  21,  23, 16, Color.Yellow, Color.Blue, false);
                        dk.DrawButton("÷",          152,  39,  23, 16, Color.Yellow, Color.Blue, false);

                        // ..., +, -
                        dk.DrawButton("…",          177,   3,  23, 16, Color.Black, Color.FromArgb(216, 212, 152), false);
                        dk.DrawButton("+",          177,  21,  23, 16, Color.Yellow, Color.Blue, false);
                        dk.DrawButton("–",          177,  39,  23, 16, Color.Yellow, Color.Blue, false);

                    } else {
                        // The ordinary tab face adds the sign, EEX, swap, roll-down, percent and
                        // pi keys, in the cells LoadKeypad assigns to those commands.
                        dk = new DrawKeypad(203, 59, 1, Color.FromArgb(255,247,213), Color.FromArgb(100, 100, 100), Color.FromArgb(250, 250, 250), true, 0, Color.White);

                        // +/-, EEX, decimal separator
                        dk.DrawButton("+/-",          2,   3,  23, 16, Color.Black, Color.FromArgb(179, 214, 214), false);
                        dk.DrawButton("EEX",          2,  21,  23, 16, Color.Black, Color.FromArgb(179, 214, 214), false);
                        dk.DrawButton(App.NumberDecimalSeparator,           2,  39,  23, 16, Color.White, Color.Black, false);

                        dk.DrawButton(App.Images.SwapXandY,   App.Images.SwapXandYPressed,   27,   3,  23, 16, Color.Black, Color.FromArgb(179, 214, 214));
                        dk.DrawButton(App.Images.RollDown,    App.Images.RollDownPressed,    27,  21,  23, 16, Color.Black, Color.FromArgb(179, 214, 214));
                        dk.DrawButton("0",                    27,  39,  23, 16, Color.White, Color.Black, false);

                        dk.DrawButton("7",                    52,   3,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("4",                    52,  21,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("1",                    52,  39,  23, 16, Color.White, Color.Black, false);

                        dk.DrawButton("8",                    77,   3,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("5",                    77,  21,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("2",                    77,  39,  23, 16, Color.White, Color.Black, false);

                        dk.DrawButton("9",                   102,   3,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("6",                   102,  21,  23, 16, Color.White, Color.Black, false);
                        dk.DrawButton("3",                   102,  39,  23, 16, Color.White, Color.Black, false);

                        dk.DrawButton("–",                   127,   3,  23, 16, Color.Yellow, Color.Blue, false);
                        dk.DrawButton("+",                   127,  21,  23, 16, Color.Yellow, Color.Blue, false);
                        if(App.Settings.RPNMode)
                            dk.DrawButton("Ent",             127,  39,  23, 16, Color.Yellow, Color.Blue, false);
                        else
                            dk.DrawButton("=",               127,  39,  23, 16, Color.Yellow, Color.Blue, false);

                        dk.DrawButton("÷",                    152,   3,  23, 16, Color.Yellow, Color.Blue, false);
                        dk.DrawButton("×",                  152,  21,  23, 16, Color.Yellow, Color.Blue, false);
                        dk.DrawButton("%",                   152,  39,  23, 16, Color.Black, Color.FromArgb(179, 214, 214), false);

                        dk.DrawButton(App.Images.Backspace, App.Images.BackspacePressed,  177,   3,  23, 16, Color.Black, Color.FromArgb(216, 216, 152));
                        dk.DrawButton("CLR",                 177,  21,  23, 16, Color.Black, Color.FromArgb(216, 212, 152), false);
                        dk.DrawButton(App.Images.Pi,         App.Images.PiPressed,          177,  39,  23, 16, Color.Black, Color.FromArgb(179, 214, 214));

                    }
                    break;

                default:
                    break;
            }
            if(dk != null) {
                // The bitmaps are taken from the drawer before it is disposed; from here on this
                // control owns them and releases them on the next redraw or in Dispose.
                if(kpImage != null) kpImage.Dispose();
                if(kpPressed != null) kpPressed.Dispose();
                // The fields are replaced only after all drawing has finished, so an exception
                // thrown above leaves the previous pair in place and undisposed.
                kpImage = dk.KeypadBitmap;
                kpPressed    = dk.KeypadPressedBitmap;
                dk.Dispose();
            }
        }
    }
}
