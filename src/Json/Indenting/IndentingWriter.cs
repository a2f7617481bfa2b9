namespace Json.Indenting
{
    using System;
    using System.IO;
    using Json.Text;

    /// <summary>
    /// Adds a line break and tab indentation around each token written by the base writer.
    /// </summary>
    public class IndentingWriter : JsonTextWriter
    {
        #region Fields

        private int indentLevel;
        private string indentString;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IndentingWriter"/> class.
        /// </summary>
        public IndentingWriter()
        {
            // Defaults to one tab per indent level; SetIndentString can replace it.
            indentString = "\t";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IndentingWriter"/> class.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="isPretty">if set to <c>true</c> the instance is pretty.</param>
        public IndentingWriter(TextWriter writer, bool isPretty)
            : base(writer, isPretty)
        {
            indentString = "\t";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes line breaks and indentation before the given state is written.
        /// </summary>
        /// <param name="state">The state.</param>
        protected override void PreWrite(WriteState state)
        {
            JsonTextWriter.ContainerType scope;

            // The base call runs first, so separators it writes come before the line break and
            // indent added here.
            base.PreWrite(state);

            scope = GetCurrentContainer();

            // Inside an array every token starts on a new line.
            if (scope == JsonTextWriter.ContainerType.Array)
            {
                GetWriter().WriteLine();
            }
            else if (scope == JsonTextWriter.ContainerType.Object && state != WriteState.Value)
            {
                // Inside an object a value stays on the member name's line; everything else starts
                // a new line.
                GetWriter().WriteLine();
            }

            switch (state)
            {
                case WriteState.Name:
                    WriteIndent();
                    return;
                case WriteState.BeginObject:
                case WriteState.BeginArray:
                    WriteIndent();
                    // The opening bracket is indented at the current level, then the level rises
                    // for its contents.
                    SetIndentLevel(GetIndentLevel() + 1);
                    return;
                case WriteState.Value:
                    // An object member value follows its name after one space, e.g. "name": 5.
                    if (GetCurrentContainer() == JsonTextWriter.ContainerType.Object)
                    {
                        GetWriter().Write(" ");
                        return;
                    }

                    WriteIndent();
                    return;
                case WriteState.EndObject:
                case WriteState.EndArray:
                    // The level drops before indenting so the closing bracket lines up with its
                    // opening bracket; unbalanced ends throw from SetIndentLevel.
                    SetIndentLevel(GetIndentLevel() - 1);
                    WriteIndent();
                    return;
            }
        }

        /// <summary>
        /// Writes the indent string once per indent level.
        /// </summary>
        protected void WriteIndent()
        {
            // At level 2 with the default string this writes two tabs.
            for (var i = 0; i < GetIndentLevel(); i++)
            {
                GetWriter().Write(GetIndentString());
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the level.
        /// </summary>
        /// <value>The level.</value>
        /// <exception cref="System.ArgumentOutOfRangeException">value</exception>
        protected int GetIndentLevel() => indentLevel;

        protected void SetIndentLevel(int value)
        {
            // A negative level would mean more closes than opens, so it is rejected.
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            indentLevel = value;
        }

        /// <summary>
        /// Gets or sets the line indent.
        /// </summary>
        /// <value>The line indent.</value>
        public string GetIndentString() => indentString;

        public void SetIndentString(string value)
        {
            // Null is rejected; an empty string is allowed and turns indentation off while keeping
            // line breaks.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            indentString = value;
        }

        #endregion
    }
}
