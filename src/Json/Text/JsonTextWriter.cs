/*
 * Writes JSON text token by token to a TextWriter and rejects any call order that would produce
 * invalid JSON. Each public Write method calls PreWrite, which looks up the pair (previous token,
 * new token) in a static transition table, checks the enclosing container and writes a separating
 * comma when one is needed. The method then emits its characters and calls UpdateContainerStack,
 * which records the token and pushes or pops the container stack. The current token and the
 * container stack are the shared state, so these three steps must run in that order for every
 * token.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Json.Disposables;
using Json.Values;
using Json.Writing;

namespace Json.Text
{
    public partial class JsonTextWriter : DisposableBase, IJsonWriter
    {
        private readonly bool ownsWriter;
        /// <summary>
        /// Innermost open container is on top; an empty stack means the writer is at top level.
        /// </summary>
        private Stack<ContainerType> containerStack;
        /// <summary>
        /// Last token written; PreWrite uses it both for the transition lookup and to decide on
        /// commas.
        /// </summary>
        private WriteState currentToken;
        private TextWriter writer;
        /// <summary>
        /// Indexed first by the previous token and then by the attempted token, each cast to int,
        /// giving the check to apply.
        /// </summary>
        private static readonly TransitionAction[][] transitionTable;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonTextWriter()
            : this(new StringWriter(), true)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateTransition(bool valid, WriteState token)
        {
            if (!valid)
            {
                StringBuilder message = new StringBuilder(150);
                message.Append("Attempted state transition would lead to an invalid JSON output.").Append(Environment.NewLine);
                message.Append("Current Token:\t").Append(GetCurrentToken().ToString());
                message.Append(Environment.NewLine).Append("Attempted Token:\t").Append(token.ToString());
                message.Append(Environment.NewLine).Append("Current Struct:\t").Append(GetCurrentContainer().ToString());
                throw new InvalidOperationException(message.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
            Dispose(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Repeated calls skip the writer handling, but base.Dispose still runs each time.
            if (!IsDisposed())
            {
                try
                {
                    // A borrowed writer is left open; an owned one is disposed only on an explicit
                    // Dispose, and any exception it throws is swallowed.
                    if (GetOwnsWriter() & disposing)
                    {
                        GetWriter().Dispose();
                    }
                }
                catch
                {
                }
                finally
                {
                    // Runs even if disposal threw, so later calls never reach the old writer.
                    SetWriter(null);
                }
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsClosingToken(WriteState token)
        {
            return token == WriteState.EndArray || token == WriteState.EndObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsOpeningToken(WriteState token)
        {
            return token == WriteState.BeginArray || token == WriteState.BeginObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void UpdateContainerStack(WriteState token)
        {
            // Name and Value only update the current token and leave the stack unchanged.
            SetCurrentToken(token);
            switch (token)
            {
                case WriteState.BeginArray:
                    GetContainerStack().Push(ContainerType.Array);
                    break;
                case WriteState.EndArray:
                    GetContainerStack().Pop();
                    break;
                case WriteState.BeginObject:
                    GetContainerStack().Push(ContainerType.Object);
                    break;
                case WriteState.EndObject:
                    GetContainerStack().Pop();
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void PreWrite(WriteState token)
        {
            // Beyond the per-pair rules, the table can require a particular container or any
            // container, checked against the top of the stack.
            TransitionAction action = transitionTable[(int)GetCurrentToken()][(int)token];
            switch (action)
            {
                case TransitionAction.Invalid:
                    ValidateTransition(false, token);
                    break;
                case TransitionAction.RequireObject:
                    ValidateTransition(GetCurrentContainer() == ContainerType.Object, token);
                    break;
                case TransitionAction.RequireArray:
                    ValidateTransition(GetCurrentContainer() == ContainerType.Array, token);
                    break;
                case TransitionAction.RequireContainer:
                    ValidateTransition(GetCurrentContainer() != ContainerType.None, token);
                    break;
            }
            // Inside an object, every token other than EndObject must follow a Name unless it is a
            // Name itself. For example, after {"a":1 the current token is Value, so a second value
            // throws, while a Name passes.
            ValidateTransition(!(GetCurrentContainer() == ContainerType.Object && token != WriteState.EndObject && GetCurrentToken() != WriteState.Name) || token == WriteState.Name, token);
            // A closing bracket never takes a comma in front of it.
            if (IsClosingToken(token))
            {
                return;
            }
            // A comma separates siblings: after [1 a second value gets ",". After BeginArray or
            // after a Name the current token is neither Value nor closing, so [ and "a": are
            // followed directly by the next token.
            if (IsClosingToken(GetCurrentToken()) || GetCurrentToken() == WriteState.Value)
            {
                GetWriter().Write(',');
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            ThrowIfDisposed();
            // With the default StringWriter, this returns all of the JSON written so far.
            return GetWriter().ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteBeginArray()
        {
            ThrowIfDisposed();
            PreWrite(WriteState.BeginArray);
            GetWriter().Write('[');
            UpdateContainerStack(WriteState.BeginArray);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteBeginObject()
        {
            ThrowIfDisposed();
            PreWrite(WriteState.BeginObject);
            GetWriter().Write('{');
            UpdateContainerStack(WriteState.BeginObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteEndArray()
        {
            ThrowIfDisposed();
            PreWrite(WriteState.EndArray);
            GetWriter().Write(']');
            UpdateContainerStack(WriteState.EndArray);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteEndObject()
        {
            ThrowIfDisposed();
            PreWrite(WriteState.EndObject);
            GetWriter().Write('}');
            UpdateContainerStack(WriteState.EndObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("value");
            }
            ThrowIfDisposed();
            PreWrite(WriteState.Name);
            // Quoted and escaped before the colon is appended, so the colon is written straight
            // after the closing quote.
            GetWriter().Write(JsonString.QuoteAndEscape(name));
            GetWriter().Write(':');
            UpdateContainerStack(WriteState.Name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteValue(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            ThrowIfDisposed();
            PreWrite(WriteState.Value);
            // Written exactly as given, with no quoting or escaping, so callers must pass finished
            // JSON text such as 42, true or an already quoted string.
            GetWriter().Write(value);
            UpdateContainerStack(WriteState.Value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        protected ContainerType GetCurrentContainer()
        {
            // Returns None at top level, which makes RequireContainer fail and the object check in
            // PreWrite not apply.
            return (GetContainerStack().Count > 0) ? GetContainerStack().Peek() : ContainerType.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        protected WriteState GetCurrentToken()
        {
            return currentToken;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        protected void SetCurrentToken(WriteState token)
        {
            currentToken = token;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        protected bool GetOwnsWriter()
        {
            return ownsWriter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        protected Stack<ContainerType> GetContainerStack()
        {
            return containerStack;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        protected TextWriter GetWriter()
        {
            return writer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        private void SetWriter(TextWriter value)
        {
            writer = value;
        }
    }
}
