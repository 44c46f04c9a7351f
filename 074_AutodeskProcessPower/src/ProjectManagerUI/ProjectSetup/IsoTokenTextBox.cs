/*
 * Hosts an editable row of tokens in a WPF rich text box, keeping them as inlines of a paragraph
 * whose TokenItem tags carry each token's data. Label tokens become styled Runs, line breaks
 * become tagged LineBreaks, and all other control types go through an AddToken overload taking a
 * box and a paragraph. Key and text-input preview handlers guard the selection and the caret's
 * neighbours so that unremovable tokens, figures and disabled blocks survive Backspace, Delete,
 * Space, Ctrl+X and typing. Drag and drop moves tokens: the copy handler stores the selected
 * inlines under FormatInDragDrop, drag-over only accepts them over their own paragraph, and drop
 * deletes the originals and re-adds copies at the caret. Several steps save the
 * TextChangedHandlerDisabled flag, set it while editing and restore it afterwards.
 */
using System.Linq;
using ControlType = Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.TokenControlType;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsoTokenTextBox : System.Windows.Controls.RichTextBox
    {
        public delegate void InformationChangedEventHandler(object sender, System.Windows.RoutedEventArgs e);

        /// <summary>
        /// Callbacks stored by SetTokenActions. The arrow callbacks stay null when SetTokenActions
        /// is called without them.
        /// </summary>
        private System.Action<object, System.Windows.RoutedEventArgs> RemoveBtnClickedAction;

        private System.Action<object, System.Windows.RoutedEventArgs> ArrowBtnCheckedAction;

        private System.Action<object, System.Windows.RoutedEventArgs> ArrowBtnUnCheckedAction;

        /// <summary>
        /// Data object key for the list of dragged inlines. The copying handler writes it, and
        /// OnDragOver and OnDrop read it back as a List of Inline.
        /// </summary>
        public const string FormatInDragDrop = "IsoTokenData";

        /// <summary>
        /// Read by the input handlers, set to true during their edits, then set back to the value
        /// it had before.
        /// </summary>
        private bool m_bTextChangedHandlerDiabled;

        private bool m_bIsInInformationStatus;

        private bool m_bHasUnremovableTokens;

        /// <summary>
        /// Raised by the IsInInformationStatus setter, only when the value actually changes.
        /// </summary>
        public event IsoTokenTextBox.InformationChangedEventHandler InformationStatusChanged;

        public event System.Windows.Controls.SelectionChangedEventHandler ComboBoxTokenSelectionChanged;

        public bool TextChangedHandlerDisabled
        {
            get
            {
                return this.m_bTextChangedHandlerDiabled;
            }
            set
            {
                this.m_bTextChangedHandlerDiabled = value;
            }
        }

        public bool IsInInformationStatus
        {
            get
            {
                return this.m_bIsInInformationStatus;
            }
            set
            {
                // Comparing first means that setting the same value again raises nothing, so
                // repeated ShowInformation calls raise the event only on the first switch to true.
                if (this.m_bIsInInformationStatus != value)
                {
                    this.m_bIsInInformationStatus = value;
                    if (this.InformationStatusChanged != null)
                        this.InformationStatusChanged(this, new System.Windows.RoutedEventArgs());
                }
            }
        }

        public bool HasUnRemovableTokens
        {
            get
            {
                return this.m_bHasUnremovableTokens;
            }
            set
            {
                this.m_bHasUnremovableTokens = value;
                // Each true adds one PreviewTextInput subscription and each false removes one.
                // Setting true twice therefore subscribes the handler twice, and a single false
                // then leaves one subscription in place.
                if (this.m_bHasUnremovableTokens)
                    this.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.HandleUnremovableTokensOnTextInput);
                else
                    this.PreviewTextInput -= new System.Windows.Input.TextCompositionEventHandler(this.HandleUnremovableTokensOnTextInput);
            }
        }

        /// <summary>
        /// Wires the drop, key, text-input and copy hooks that every instance needs. The
        /// unremovable-token text handler is added only through HasUnRemovableTokens.
        /// </summary>
        public IsoTokenTextBox()
        {
            this.AllowDrop = true;
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.IsoTokenTextBox_PreviewKeyDown);
            this.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.IsoTokenTextBox_PreviewTextInput);
            // Attached copy handler that replaces the copied data with the selected token inlines.
            System.Windows.DataObject.AddCopyingHandler((System.Windows.DependencyObject)this, new System.Windows.DataObjectCopyingEventHandler(this.IsoTokenTextBox_DataObjectCopying));
        }

        /// <summary>
        /// Typing with the caret inside padding turns that padding into ordinary text. A whitespace
        /// Run is emptied and given a new TokenItem, so the typed characters land in a Run that no
        /// longer counts as whitespace.
        /// </summary>
        private void IsoTokenTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Despite its name, this local only remembers the earlier flag value so it can be
            // restored below.
            bool registerUndoUnit = this.TextChangedHandlerDisabled;
            this.TextChangedHandlerDisabled = true;
            System.Windows.Documents.Run parent = this.CaretPosition.Parent as System.Windows.Documents.Run;
            if (parent != null && parent.Tag != null)
            {
                TokenItem tag = parent.Tag as TokenItem;
                if (tag != null && tag.IsWhitespace)
                {
                    parent.Text = string.Empty;
                    // Name and DisplayName are copied from the Text just cleared, so both start
                    // empty. GetSelectedInlines later fills an empty Name from the run's text.
                    parent.Tag = new TokenItem()
                    {
                        Name = parent.Text,
                        DisplayName = parent.Text
                    };
                }
            }
            this.TextChangedHandlerDisabled = registerUndoUnit;
        }

        /// <summary>
        /// Stores the token button callbacks. The arrow callbacks are optional and default to null.
        /// </summary>
        public void SetTokenActions(
          System.Action<object, System.Windows.RoutedEventArgs> OnRemoveBtnClicked,
          System.Action<object, System.Windows.RoutedEventArgs> OnArrowBtnChecked = null,
          System.Action<object, System.Windows.RoutedEventArgs> OnArrowBtnUnChecked = null)
        {
            this.RemoveBtnClickedAction = OnRemoveBtnClicked;
            this.ArrowBtnCheckedAction = OnArrowBtnChecked;
            this.ArrowBtnUnCheckedAction = OnArrowBtnUnChecked;
        }

        /// <summary>
        /// Adds the selected inlines to the data object under FormatInDragDrop, next to whatever
        /// formats the editor already put there. OnDragOver and OnDrop look for this list.
        /// </summary>
        private void IsoTokenTextBox_DataObjectCopying(
          object sender,
          System.Windows.DataObjectCopyingEventArgs e)
        {
            IsoTokenTextBox isoTokenTextBox = sender as IsoTokenTextBox;
            if (isoTokenTextBox == null)
                return;
            // Figures are left out here (false). GetSelectedInlines may split a Run where the
            // selection starts, so copying can change the document.
            System.Collections.Generic.List<System.Windows.Documents.Inline> selectedInlines = this.GetSelectedInlines(this, false);
            if (selectedInlines == null || selectedInlines.Count <= 0)
                return;
            e.DataObject.SetData(IsoTokenTextBox.FormatInDragDrop, selectedInlines);
        }

        /// <summary>
        /// Moves the caret to the end of the figure that belongs to a key token next to the caret,
        /// so that inserting at the caret does not land inside that token's group. Nothing moves
        /// when no key-token container is found or TokenUtils.GetFigure returns null.
        /// </summary>
        private void MoveToTheEndOfFigure()
        {
            System.Windows.Documents.TextPointer caretPosition = this.CaretPosition;
            if (caretPosition == null || caretPosition.Paragraph == null)
                return;
            System.Windows.Documents.InlineUIContainer inlineUiContainer1 = (System.Windows.Documents.InlineUIContainer)null;
            System.Windows.Documents.InlineUIContainer parent = caretPosition.Parent as System.Windows.Documents.InlineUIContainer;
            TokenItem tokenItem;
            if (parent != null)
            {
                inlineUiContainer1 = parent;
            }
            else
            {
                // Second try: the element just behind the caret.
                System.Windows.Documents.InlineUIContainer adjacentElement1 = caretPosition.GetAdjacentElement(System.Windows.Documents.LogicalDirection.Backward) as System.Windows.Documents.InlineUIContainer;
                if (adjacentElement1 != null)
                {
                    inlineUiContainer1 = adjacentElement1;
                }
                else
                {
                    // Third try: when the element behind is a Run whose content start is at the
                    // caret, the element after that run's start is tested instead.
                    System.Windows.DependencyObject adjacentElement2 = caretPosition.GetAdjacentElement(System.Windows.Documents.LogicalDirection.Backward);
                    if (adjacentElement2 is System.Windows.Documents.Run run && run.ContentStart.GetOffsetToPosition(caretPosition) == 0)
                        adjacentElement2 = run.ElementStart.GetAdjacentElement(System.Windows.Documents.LogicalDirection.Forward);
                    System.Windows.Documents.InlineUIContainer inlineUiContainer2 = adjacentElement2 as System.Windows.Documents.InlineUIContainer;
                    if (inlineUiContainer2 != null)
                        inlineUiContainer1 = inlineUiContainer2;
                }
            }
            if (inlineUiContainer1 == null || inlineUiContainer1.Tag == null)
                return;
            tokenItem = inlineUiContainer1.Tag as TokenItem;
            // Only containers tagged as key tokens have a figure to skip past.
            if (tokenItem == null || !tokenItem.IsKey)
                return;
            System.Windows.Documents.Figure figure = TokenUtils.GetFigure(tokenItem, caretPosition.Paragraph);
            if (figure == null)
                return;
            this.CaretPosition = figure.ElementEnd;
        }

        /// <summary>
        /// Lets the dragged inlines be dropped only inside their own paragraph. Over such a point
        /// the caret follows the pointer and marks where the drop will go. Points outside the text,
        /// outside any paragraph, or with no token list or a list from another paragraph get no
        /// drop effect. The base handler is not called.
        /// </summary>
        protected override void OnDragOver(System.Windows.DragEventArgs e)
        {
            System.Windows.Point position = e.GetPosition((System.Windows.IInputElement)this);
            System.Windows.Documents.TextPointer positionFromPoint = this.GetPositionFromPoint(position, true);
            if (positionFromPoint == null)
            {
                e.Effects = System.Windows.DragDropEffects.None;
                e.Handled = true;
            }
            else
            {
                System.Windows.Documents.Paragraph paragraph = positionFromPoint.Paragraph;
                if (paragraph == null)
                {
                    e.Effects = System.Windows.DragDropEffects.None;
                    e.Handled = true;
                }
                else
                {
                    System.Collections.Generic.List<System.Windows.Documents.Inline> data = e.Data?.GetData(IsoTokenTextBox.FormatInDragDrop) as System.Collections.Generic.List<System.Windows.Documents.Inline>;
                    bool sameParagraph = false;
                    if (data != null && data.Count > 0)
                    {
                        // Only the first dragged inline decides the paragraph check. An empty or
                        // missing list never matches.
                        System.Windows.Documents.Paragraph parent = data[0].Parent as System.Windows.Documents.Paragraph;
                        if (parent != null && parent == paragraph)
                            sameParagraph = true;
                    }
                    if (sameParagraph)
                    {
                        this.CaretPosition = positionFromPoint;
                    }
                    else
                    {
                        e.Effects = System.Windows.DragDropEffects.None;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Performs the move itself and does not call the base drop. It places the caret past any
        /// key-token figure, copies the dragged tokens, deletes the originals, then inserts the
        /// copies at the caret. Drops outside the text do nothing.
        /// </summary>
        protected override void OnDrop(System.Windows.DragEventArgs e)
        {
            System.Windows.Point position = e.GetPosition((System.Windows.IInputElement)this);
            System.Windows.Documents.TextPointer positionFromPoint = this.GetPositionFromPoint(position, true);
            if (positionFromPoint == null)
                return;
            this.CaretPosition = positionFromPoint;
            this.MoveToTheEndOfFigure();
            System.Collections.Generic.List<System.Windows.Documents.Inline> generalInlines = e.Data?.GetData(IsoTokenTextBox.FormatInDragDrop) as System.Collections.Generic.List<System.Windows.Documents.Inline>;
            System.Collections.Generic.List<TokenItem> tokens = new System.Collections.Generic.List<TokenItem>();
            // Builds copies before the originals are deleted. A tagged inline yields a copy of its
            // TokenItem. An untagged Run with text becomes a new TokenItem without a remove
            // button. Untagged non-Run inlines and empty runs are dropped.
            generalInlines?.ForEach(
                new System.Action<System.Windows.Documents.Inline>(
                    (System.Windows.Documents.Inline i) =>
                    {
                        TokenItem tokenItem;
                        if (i.Tag != null)
                        {
                            tokenItem = i.Tag as TokenItem;
                            if (tokenItem != null)
                            {
                                tokens.Add(new TokenItem(tokenItem));
                                return;
                            }
                        }
                        if (!(i is System.Windows.Documents.Run run) || string.IsNullOrEmpty(run.Text))
                            return;
                        tokens.Add(new TokenItem()
                        {
                            HasRemoveButton = false,
                            Name = run.Text,
                            DisplayName = run.Text
                        });
                    }));
            // A missing list ends the drop here, after the caret has already moved.
            if (generalInlines == null)
                return;
            // Deletes each original from its paragraph. A container's first toggle button is
            // unchecked before the container is removed. Inlines already detached, or not directly
            // in a paragraph, are skipped.
            generalInlines.ForEach(
                new System.Action<System.Windows.Documents.Inline>(
                    (System.Windows.Documents.Inline i) =>
                    {
                        System.Windows.Documents.Paragraph parent = i.Parent as System.Windows.Documents.Paragraph;
                        if (parent == null || parent.Inlines == null || !parent.Inlines.Contains(i))
                            return;
                        if (i is System.Windows.Documents.InlineUIContainer inlineUiContainer && inlineUiContainer.Child is System.Windows.Controls.StackPanel child1 && child1.Children != null && child1.Children[0] is System.Windows.Controls.Primitives.ToggleButton child2)
                            child2.IsChecked = new bool?(false);
                        parent.Inlines.Remove(i);
                    }));
            // The label and line-break branches of AddToken move the caret past what they insert,
            // so those tokens keep their dragged order.
            tokens?.ForEach(
                new System.Action<TokenItem>(
                    (TokenItem t) => this.AddToken(t)));
        }

        /// <summary>
        /// Lists, in document order, the whole inlines touched by the selection. It walks a pointer
        /// from the selection start until it reaches the selection end. It returns null when the
        /// box is null or the selection is empty. It changes the document in two ways: it fills
        /// empty token names from run text, and it splits a Run when the selection starts partway
        /// into it.
        /// </summary>
        public System.Collections.Generic.List<System.Windows.Documents.Inline> GetSelectedInlines(
          System.Windows.Controls.RichTextBox tb,
          bool bIncludingFigure = false)
        {
            if (tb == null)
                return (System.Collections.Generic.List<System.Windows.Documents.Inline>)null;
            System.Windows.Documents.TextSelection selection = tb.Selection;
            if (selection == null || selection.IsEmpty)
                return (System.Collections.Generic.List<System.Windows.Documents.Inline>)null;
            System.Collections.Generic.List<System.Windows.Documents.Inline> selectedInlines = new System.Collections.Generic.List<System.Windows.Documents.Inline>();
            System.Windows.Documents.TextPointer start = selection.Start;
            while (start != null && start.GetOffsetToPosition(((System.Windows.Documents.TextRange)selection).End) > 0)
            {
                // Inside a Figure the walk only steps forward. The figure is listed once, and only
                // when bIncludingFigure is set.
                if (start.Parent is System.Windows.Documents.Figure parent1)
                {
                    start = start.GetNextContextPosition(System.Windows.Documents.LogicalDirection.Forward);
                    if (bIncludingFigure && !selectedInlines.Contains((System.Windows.Documents.Inline)parent1))
                        selectedInlines.Add((System.Windows.Documents.Inline)parent1);
                }
                else if (start.Parent is System.Windows.Documents.Paragraph)
                {
                    // Between inlines, the next inline is taken whole and the pointer jumps past
                    // its end. If there is no next inline, the pointer moves to the next context
                    // position.
                    System.Windows.DependencyObject adjacentElement = start.GetAdjacentElement(System.Windows.Documents.LogicalDirection.Forward);
                    if (adjacentElement != null)
                    {
                        if (adjacentElement is System.Windows.Documents.Inline inlineElement)
                        {
                            if (!selectedInlines.Contains(inlineElement))
                            {
                                if (inlineElement is System.Windows.Documents.Run run && run.Tag != null)
                                {
                                    TokenItem tag = run.Tag as TokenItem;
                                    // Restores a name that was emptied when typing turned padding
                                    // into text, so the dragged token keeps the text it shows.
                                    if (tag != null && string.IsNullOrEmpty(tag.Name))
                                    {
                                        tag.Name = run.Text;
                                        tag.DisplayName = run.Text;
                                    }
                                }
                                selectedInlines.Add(inlineElement);
                            }
                            start = inlineElement.ElementEnd;
                            continue;
                        }
                    }
                    start = start.GetNextContextPosition(System.Windows.Documents.LogicalDirection.Forward);
                }
                else if (start.Parent is System.Windows.Documents.Run parent2)
                {
                    int offsetToPosition = parent2.ContentStart.GetOffsetToPosition(start);
                    // At a run's start the whole run is listed. Past its last character it is
                    // skipped.
                    if (offsetToPosition == 0)
                    {
                        if (!selectedInlines.Contains(parent2))
                            selectedInlines.Add(parent2);
                        start = parent2.ElementEnd;
                    }
                    else if (offsetToPosition > 0 && offsetToPosition < parent2.Text.Length)
                    {
                        // Splits the run at the selection start and lists only the part after the
                        // split, to the end of the run. For "ABCDEF" with the selection starting
                        // after "AB", the offset is 2, runs "AB" and "CDEF" replace the original,
                        // and "CDEF" is listed even when the selection ends after "CD".
                        string textBefore = parent2.Text.Remove(offsetToPosition);
                        string textAfter = parent2.Text.Substring(offsetToPosition);
                        System.Windows.Documents.Run run1 = new System.Windows.Documents.Run(textBefore, parent2.ContentStart);
                        run1.Foreground = parent2.Foreground;
                        System.Windows.Documents.Run run2 = new System.Windows.Documents.Run(textAfter, run1.ContentEnd);
                        run2.Foreground = parent2.Foreground;
                        TokenItem tokenItem;
                        if (parent2.Tag != null)
                        {
                            tokenItem = parent2.Tag as TokenItem;
                            if (tokenItem != null)
                            {
                                // Each half gets its own copy of the tag, renamed to its text by
                                // SetTag.
                                this.SetTag(run1, tokenItem);
                                this.SetTag(run2, tokenItem);
                            }
                        }
                        if (parent2.Parent is System.Windows.Documents.Paragraph parent3 && parent3.Inlines != null && parent3.Inlines.Contains((System.Windows.Documents.Inline)parent2))
                            parent3.Inlines.Remove((System.Windows.Documents.Inline)parent2);
                        selectedInlines.Add((System.Windows.Documents.Inline)run2);
                        start = run2.ElementEnd;
                    }
                    else
                        start = parent2.ElementEnd;
                }
            }
            return selectedInlines;
        }

        /// <summary>
        /// Tags a split run with a copy of the original token. The name changes only when the run's
        /// text differs from the DisplayName, ignoring case. Splitting "PIPE" into "PI" and "PE"
        /// renames both halves. A run reading "pipe" keeps the copied names.
        /// </summary>
        private void SetTag(System.Windows.Documents.Run r, TokenItem originalItem)
        {
            if (r == null || originalItem == null)
                return;
            TokenItem tokenItem = new TokenItem(originalItem);
            if (string.Compare(r.Text, tokenItem.DisplayName, System.StringComparison.OrdinalIgnoreCase) != 0)
            {
                tokenItem.Name = r.Text;
                tokenItem.DisplayName = r.Text;
            }
            r.Tag = tokenItem;
        }

        /// <summary>
        /// Public key handler for unremovable tokens. Backspace, Delete, Space and Ctrl+X over a
        /// selection are swallowed whenever UpdateSelection reports that it handled the selection.
        /// With no selection, only Delete just before the first unremovable token is blocked.
        /// </summary>
        public void HandleUnremovableTokensOnPreviewKeyDown(
          object sender,
          System.Windows.Input.KeyEventArgs e)
        {
            IsoTokenTextBox isoTokenTextBox = sender as IsoTokenTextBox;
            if (isoTokenTextBox == null)
                return;
            // && binds tighter than ||, so the Control check applies only to X. Modifiers must be
            // exactly Control, so Ctrl+Shift+X does not match.
            if (e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Delete || e.Key == System.Windows.Input.Key.Space || e.Key == System.Windows.Input.Key.X && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                if (this.UpdateSelection(isoTokenTextBox))
                    e.Handled = true;
                else if (e.Key == System.Windows.Input.Key.Delete && this.IsAtUnremovableTokenStart())
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Before typed text replaces a selection, UpdateSelection removes the removable inlines
        /// and trims the selection in front of the first protected one. Handled is not set, so the
        /// text is still inserted into what remains selected.
        /// </summary>
        private void HandleUnremovableTokensOnTextInput(
          object sender,
          System.Windows.Input.TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text))
                return;
            bool registerUndoUnit = this.TextChangedHandlerDisabled;
            this.TextChangedHandlerDisabled = true;
            this.UpdateSelection((IsoTokenTextBox)this);
            this.TextChangedHandlerDisabled = registerUndoUnit;
        }

        /// <summary>
        /// True only for inlines tagged with a TokenItem whose Removable is false.
        /// </summary>
        private bool IsUnremovableToken(System.Windows.Documents.Inline inline)
        {
            if (inline == null || inline.Tag == null)
                return false;
            TokenItem tag = inline.Tag as TokenItem;
            return tag != null && !tag.Removable;
        }

        /// <summary>
        /// Looks only at the first paragraph and its first unremovable inline. The result is true
        /// when the caret is at that inline's start or one symbol before it.
        /// </summary>
        private bool IsAtUnremovableTokenStart()
        {
            System.Windows.Documents.Paragraph firstBlock = this.Document?.Blocks?.FirstBlock as System.Windows.Documents.Paragraph;
            if (firstBlock == null)
                return false;
            System.Windows.Documents.Inline firstUnremovable = firstBlock.Inlines?.Where<System.Windows.Documents.Inline>((System.Windows.Documents.Inline i) => this.IsUnremovableToken(i))?.FirstOrDefault<System.Windows.Documents.Inline>();
            if (firstUnremovable == null)
                return false;
            int offsetToPosition = this.CaretPosition.GetOffsetToPosition(firstUnremovable.ElementStart);
            return offsetToPosition == 0 || offsetToPosition == 1;
        }

        /// <summary>
        /// Deletes the selection token by token while sparing unremovable tokens and figures. It
        /// returns false when there is no non-empty selection to act on. Otherwise it returns true,
        /// even when every selected inline was protected and nothing was removed, so callers
        /// swallow the key in that case too.
        /// </summary>
        private bool UpdateSelection(IsoTokenTextBox tb)
        {
            if (tb == null)
                return false;
            System.Windows.Documents.TextSelection selection = tb.Selection;
            if (selection == null || selection.IsEmpty)
                return false;
            // Figures are included here so that they can be protected.
            System.Collections.Generic.List<System.Windows.Documents.Inline> generalInlines = tb.GetSelectedInlines(tb, true);
            if (generalInlines == null || generalInlines.Count <= 0)
                return false;
            System.Collections.Generic.List<System.Windows.Documents.Inline> list = generalInlines.Where<System.Windows.Documents.Inline>((System.Windows.Documents.Inline i) => this.IsUnremovableToken(i) || i is System.Windows.Documents.Figure).ToList<System.Windows.Documents.Inline>();
            if (list != null && list.Count > 0)
            {
                System.Windows.Documents.TextPointer start = selection.Start;
                // The list follows document order, so list[0] is the first protected inline. The
                // selection is cut back to end at it, and protected inlines are dropped from the
                // deletion list.
                tb.Selection.Select(start, list[0].ContentStart);
                list.ForEach((System.Action<System.Windows.Documents.Inline>)(ut => generalInlines.Remove(ut)));
            }
            generalInlines?.ForEach((System.Action<System.Windows.Documents.Inline>)(i =>
            {
                // Only inlines sitting directly in a paragraph are removed. Inlines nested in
                // figures are left alone.
                if (!(i.Parent is System.Windows.Documents.Paragraph parent))
                    return;
                if (i is System.Windows.Documents.InlineUIContainer inlineUiContainer)
                {
                    // A key token's first toggle button is unchecked before removal. Other
                    // containers have their panel emptied so the hosted controls are detached.
                    if (inlineUiContainer.Tag != null && inlineUiContainer.Tag is TokenItem tag && tag.IsKey)
                    {
                        if (inlineUiContainer.Child is System.Windows.Controls.StackPanel child1 && child1.Children != null && child1.Children.Count > 0 && child1.Children[0] is System.Windows.Controls.Primitives.ToggleButton child2)
                            child2.IsChecked = new bool?(false);
                    }
                    else
                        (inlineUiContainer.Child as System.Windows.Controls.StackPanel)?.Children?.Clear();
                }
                parent.Inlines.Remove(i);
            }));
            return true;
        }

        /// <summary>
        /// Main key handler. Keys are swallowed while the caret sits in a disabled Figure or
        /// Paragraph. Enter inserts a token line break in place of the default paragraph split.
        /// Backspace and Delete try UpdateSelection first and otherwise protect the element next to
        /// the caret. Space and Ctrl+X only tidy the selection and let the key continue.
        /// </summary>
        private void IsoTokenTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            IsoTokenTextBox inst = sender as IsoTokenTextBox;
            if (inst == null)
                return;
            System.Windows.Documents.TextPointer caretPosition = inst.CaretPosition;
            if (caretPosition == null)
                return;
            if ((caretPosition.Parent is System.Windows.Documents.Figure parent1 && !parent1.IsEnabled)
                || (caretPosition.Parent is System.Windows.Documents.Paragraph parent2 && !parent2.IsEnabled))
            {
                e.Handled = true;
                return;
            }
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                // The break is tagged as a line-break token without a remove button, so
                // AddTokensToParagraph and OnDrop can rebuild it from its TokenItem.
                System.Windows.Documents.LineBreak lineBreak = new System.Windows.Documents.LineBreak(inst.CaretPosition.GetInsertionPosition(System.Windows.Documents.LogicalDirection.Forward));
                lineBreak.Tag = new TokenItem()
                {
                    IsLineBreak = true,
                    HasRemoveButton = false
                };
                try
                {
                   // Moves to the start of the next line using the pointer taken before the break
                   // was added. Any exception is ignored, so the break stays even if the caret
                   // cannot move.
                   inst.CaretPosition = caretPosition.GetLineStartPosition(1);
                }
                catch
                {
                }
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Back)
            {
                if (this.UpdateSelection(inst))
                {
                    e.Handled = true;
                }
                else
                {
                    // Finds the element just before the caret. When that is a Run whose content
                    // start is at the caret, the element before that run is used instead.
                    System.Windows.DependencyObject adj1 = inst.CaretPosition.GetAdjacentElement(System.Windows.Documents.LogicalDirection.Backward);
                    if (adj1 is System.Windows.Documents.Run run1 && run1.ContentStart.GetOffsetToPosition(inst.CaretPosition) == 0)
                        adj1 = run1.ElementStart.GetAdjacentElement(System.Windows.Documents.LogicalDirection.Backward);
                    if (HandleTokenRemove(adj1))
                    {
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == System.Windows.Input.Key.Delete)
            {
                if (this.UpdateSelection(inst))
                {
                    e.Handled = true;
                }
                else
                {
                    // Mirror of the Backspace case: finds the element after the caret, stepping
                    // past a Run whose content end is at the caret.
                    System.Windows.DependencyObject adj2 = inst.CaretPosition.GetAdjacentElement(System.Windows.Documents.LogicalDirection.Forward);
                    if (adj2 is System.Windows.Documents.Run run2 && run2.ContentEnd.GetOffsetToPosition(inst.CaretPosition) == 0)
                        adj2 = run2.ElementEnd.GetAdjacentElement(System.Windows.Documents.LogicalDirection.Forward);
                    if (HandleTokenRemove(adj2))
                    {
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == System.Windows.Input.Key.Space || e.Key == System.Windows.Input.Key.X && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                // The return value is ignored, so Space and Ctrl+X still reach the editor after
                // the removable inlines are deleted.
                this.UpdateSelection(inst);
            }
        }

        /// <summary>
        /// Returns true when the default Backspace or Delete must be blocked, which is when the
        /// neighbour is a Paragraph, a Figure or an unremovable token. For other containers it
        /// empties the hosted panel and returns false, so the editor then deletes the container.
        /// Runs and null pass through unchanged.
        /// </summary>
        private bool HandleTokenRemove(System.Windows.DependencyObject dpObj)
        {
            if (dpObj == null)
                return false;
            bool blockRemove = false;
            if (dpObj is System.Windows.Documents.Paragraph || dpObj is System.Windows.Documents.Figure)
            {
                blockRemove = true;
            }
            else
            {
                if (dpObj is System.Windows.Documents.InlineUIContainer inlineUiContainer)
                {
                    bool handled = false;
                    if (inlineUiContainer.Tag != null)
                    {
                        TokenItem tag = inlineUiContainer.Tag as TokenItem;
                        if (tag != null)
                        {
                            if (!tag.Removable)
                            {
                                blockRemove = true;
                                handled = true;
                            }
                            else if (tag.IsKey && inlineUiContainer.Child is System.Windows.Controls.StackPanel group && group.Children != null && group.Children.Count > 0)
                            {
                                if (group.Children[0] is System.Windows.Controls.Primitives.ToggleButton)
                                {
                                    ((System.Windows.Controls.Primitives.ToggleButton)group.Children[0]).IsChecked = new bool?(false);
                                }
                                group.Children.Clear();
                                handled = true;
                            }
                        }
                    }
                    if (!handled)
                        (inlineUiContainer.Child as System.Windows.Controls.StackPanel)?.Children?.Clear();
                }
            }
            return blockRemove;
        }

        /// <summary>
        /// Replaces the whole document with one paragraph built from tokenItems. Container panels
        /// in the old first paragraph are emptied before the blocks are cleared. A null or empty
        /// list leaves the document empty. Otherwise the caret ends up at the end of the document.
        /// </summary>
        public void InitializeTokenTextBox(System.Collections.Generic.List<TokenItem> tokenItems)
        {
            System.Windows.Documents.FlowDocument document = this.Document;
            if (document == null)
                return;
            if (document.Blocks.Count > 0)
            {
                if (document.Blocks.FirstBlock is System.Windows.Documents.Paragraph firstBlock)
                {
                    foreach (System.Windows.Documents.Inline inline in (System.Windows.Documents.TextElementCollection<System.Windows.Documents.Inline>)firstBlock.Inlines)
                    {
                        if (inline is System.Windows.Documents.InlineUIContainer inlineUiContainer && inlineUiContainer.Child is System.Windows.Controls.StackPanel child)
                            child.Children?.Clear();
                    }
                }
                document.Blocks.Clear();
            }
            if (tokenItems == null || tokenItems.Count <= 0)
                return;
            System.Windows.Documents.Paragraph tokenParagraph = this.CreateTokenParagraph();
            document.Blocks.Add((System.Windows.Documents.Block)tokenParagraph);
            this.AddTokensToParagraph(tokenItems, tokenParagraph);
            this.CaretPosition = this.CaretPosition.DocumentEnd;
        }

        /// <summary>
        /// Builds the paragraph that holds tokens, with the token font and a 12-point size.
        /// </summary>
        public System.Windows.Documents.Paragraph CreateTokenParagraph()
        {
            System.Windows.Documents.Paragraph tokenParagraph = new System.Windows.Documents.Paragraph();
            tokenParagraph.FontFamily = new System.Windows.Media.FontFamily("../../../Fonts/#Artifakt Element");
            tokenParagraph.FontSize = 12.0;
            tokenParagraph.LineHeight += 5.0;
            return tokenParagraph;
        }

        /// <summary>
        /// Appends tokens to the end of para in list order. Nothing happens when para is null or
        /// the list is null or empty.
        /// </summary>
        public void AddTokensToParagraph(
          System.Collections.Generic.List<TokenItem> tokens,
          System.Windows.Documents.Paragraph para)
        {
            if (para == null || tokens == null || tokens.Count <= 0)
                return;
            tokens.ForEach(
                new System.Action<TokenItem>(
                    (TokenItem t) =>
                    {
                        if (t.IsLineBreak)
                        {
                            System.Windows.Documents.LineBreak lineBreak = new System.Windows.Documents.LineBreak();
                            para.Inlines.Add((System.Windows.Documents.Inline)lineBreak);
                            lineBreak.Tag = t;
                        }
                        else if (t.ControlType != ControlType.Label)
                        {
                            this.AddToken(t, (System.Windows.Controls.RichTextBox)this, para);
                        }
                        else
                        {
                            // TokenUtils.CheckWhitespaces decides whether a padding Run of two
                            // spaces, tagged as whitespace and without a remove button, goes
                            // before the label.
                            if (TokenUtils.CheckWhitespaces(para, t))
                            {
                                System.Windows.Documents.Run run = new System.Windows.Documents.Run("  ");
                                run.Tag = new TokenItem()
                                {
                                    IsWhitespace = true,
                                    HasRemoveButton = false
                                };
                                para.Inlines.Add((System.Windows.Documents.Inline)run);
                            }
                            // The label is a Run with the TokenRun style when that resource is a
                            // Style, centred on the baseline and tagged with the token itself.
                            System.Windows.Style style = TokenUtils.Resources["TokenRun"] as System.Windows.Style;
                            System.Windows.Documents.Run run1 = new System.Windows.Documents.Run(t.DisplayName);
                            if (style != null)
                                run1.Style = style;
                            run1.BaselineAlignment = System.Windows.BaselineAlignment.Center;
                            run1.Tag = t;
                            para.Inlines.Add((System.Windows.Documents.Inline)run1);
                        }
                    }));
        }

        /// <summary>
        /// Inserts a single token at the caret, as used by OnDrop. Line breaks and labels move the
        /// caret past what they insert, so successive calls add tokens left to right. Non-label
        /// tokens go through the overload with a null paragraph.
        /// </summary>
        public void AddToken(TokenItem t)
        {
            if (t == null)
                return;
            if (t.IsLineBreak)
            {
                System.Windows.Documents.LineBreak lineBreak = new System.Windows.Documents.LineBreak(this.CaretPosition);
                lineBreak.Tag = t;
                this.CaretPosition = lineBreak.ContentEnd;
            }
            else
            {
                if (t.ControlType != ControlType.Label)
                {
                    this.AddToken(t, (System.Windows.Controls.RichTextBox)this, (System.Windows.Documents.Paragraph)null);
                }
                else
                {
                    (bool Item1, bool Item2) tuple = TokenUtils.CheckWhitespaces(this.CaretPosition, t);
                    // The tuple from CheckWhitespaces says whether padding goes before (Item1) and
                    // after (Item2) the label. With both true and label "SIZE", the runs "  ",
                    // "SIZE" and "  " are inserted in that order and the caret ends after the last
                    // one.
                    if (tuple.Item1)
                    {
                        System.Windows.Documents.Run run1 = new System.Windows.Documents.Run("  ", this.CaretPosition);
                        run1.Tag = new TokenItem()
                        {
                            IsWhitespace = true,
                            HasRemoveButton = false
                        };
                        this.CaretPosition = run1.ContentEnd;
                    }
                    System.Windows.Documents.Run run = new System.Windows.Documents.Run(t.DisplayName, this.CaretPosition);
                    System.Windows.Style style = TokenUtils.Resources["TokenRun"] as System.Windows.Style;
                    if (style != null)
                        run.Style = style;
                    run.BaselineAlignment = System.Windows.BaselineAlignment.Center;
                    run.Tag = t;
                    this.CaretPosition = run.ContentEnd;
                    // Without trailing padding the method returns here, with the caret right after
                    // the label.
                    if (!tuple.Item2)
                        return;
                    System.Windows.Documents.Run run2 = new System.Windows.Documents.Run("  ", this.CaretPosition);
                    run2.Tag = new TokenItem()
                    {
                        IsWhitespace = true,
                        HasRemoveButton = false
                    };
                    this.CaretPosition = run2.ContentEnd;
                }
            }
        }

        /// <summary>
        /// Passes a token combo box's selection change on to ComboBoxTokenSelectionChanged with the
        /// original sender and arguments.
        /// </summary>
        private void ComboBox_SelectionChanged(
          object sender,
          System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.ComboBoxTokenSelectionChanged == null)
                return;
            this.ComboBoxTokenSelectionChanged(sender, e);
        }

        /// <summary>
        /// Appends msg on its own line, after a LineBreak, in the information brush. When para is
        /// null, a new token paragraph is appended to the document first. Sets
        /// IsInInformationStatus, which raises InformationStatusChanged only on the first switch to
        /// true.
        /// </summary>
        public void ShowInformation(string msg, System.Windows.Documents.Paragraph para)
        {
            if (para == null)
            {
                para = this.CreateTokenParagraph();
                this.Document.Blocks?.Add((System.Windows.Documents.Block)para);
            }
            para.Inlines.Add((System.Windows.Documents.Inline)new System.Windows.Documents.LineBreak());
            para.Inlines
                .Add(new System.Windows.Documents.Run
                {
                    Text = msg,
                    Foreground = (System.Windows.Media.Brush)(TokenUtils.Resources["NoBlockAttributesForgroundBrush"] as System.Windows.Media.SolidColorBrush),
                    BaselineAlignment = System.Windows.BaselineAlignment.Center
                });
            this.IsInInformationStatus = true;
        }
    }
}
