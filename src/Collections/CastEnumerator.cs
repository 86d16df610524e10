using System;
using System.Collections;
using System.Collections.Generic;

namespace FendaVia.Em2s.Collections
{
    /// <summary>
    /// Enumerates the items of another enumerator, cast to <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">Type of the items.</typeparam>
    public sealed class CastEnumerator<T> : IEnumerator<T>
    {
        private readonly IEnumerator enumerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="CastEnumerator{T}"/> class.
        /// </summary>
        /// <param name="enumerator">The enumerator whose items are cast.</param>
        public CastEnumerator(IEnumerator enumerator)
        {
            ValidationHelper.IsNotNull(enumerator, nameof(enumerator));

            this.enumerator = enumerator;
        }

        /// <inheritdoc />
        public T Current => (T)this.enumerator.Current;

        /// <inheritdoc />
        object IEnumerator.Current => this.Current;

        /// <inheritdoc />
        public bool MoveNext() => this.enumerator.MoveNext();

        /// <inheritdoc />
        public void Reset() => this.enumerator.Reset();

        /// <inheritdoc />
        public void Dispose() => (this.enumerator as IDisposable)?.Dispose();
    }
}
