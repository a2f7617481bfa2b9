using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Json.Text
{
    public partial class JsonTextWriter
    {
        /// <summary>
        /// The last token written; Start until the first write.
        /// </summary>
        public enum WriteState
        {
            Start,
            BeginArray,
            EndArray,
            BeginObject,
            EndObject,
            Name,
            Value
        }

        public enum ContainerType
        {
            None,
            Object,
            Array
        }

        private enum TransitionAction
        {
            Valid,
            Invalid,
            RequireObject,
            RequireArray,
            RequireContainer
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonTextWriter(TextWriter writer, bool ownsWriter)
        {
            this.writer = writer;
            this.ownsWriter = ownsWriter;
            containerStack = new Stack<ContainerType>();
            currentToken = WriteState.Start;
        }

        static JsonTextWriter()
        {
            const TransitionAction V = TransitionAction.Valid, I = TransitionAction.Invalid,
                O = TransitionAction.RequireObject, A = TransitionAction.RequireArray, C = TransitionAction.RequireContainer;
            // Rows: the previous token; columns: the attempted one, both in WriteState order.
            // After a value or a closed container a sibling needs a container (PreWrite itself asks
            // for a name first inside an object), a name needs an object and an end must match the
            // open container. A finished top-level value takes nothing after it.
            transitionTable = new TransitionAction[][]
            {
                // Start, BeginArray, EndArray, BeginObject, EndObject, Name, Value
                new[] { I, V, I, V, I, I, V }, // Start
                new[] { I, V, V, V, I, I, V }, // BeginArray
                new[] { I, C, A, C, O, O, C }, // EndArray
                new[] { I, I, I, I, V, V, I }, // BeginObject
                new[] { I, C, A, C, O, O, C }, // EndObject
                new[] { I, V, I, V, I, I, V }, // Name
                new[] { I, C, A, C, O, O, C }, // Value
            };
        }
    }
}
