// Stand-in for the maker's Dml.PubSubValue: a value whose subscribers hear each new value.
using System;

namespace Dml
{
    public class PubSubValue<T>
    {
        private Action<T> subscribers;

        public PubSubValue(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }

        public void SetValue(T value)
        {
            Value = value;
            subscribers?.Invoke(value);
        }

        /// <summary>Hears the current value at once, then each new one.</summary>
        public void Subscribe(Action<T> subscriber)
        {
            subscribers += subscriber;
            subscriber(Value);
        }

        public void Unsubscribe(Action<T> subscriber) => subscribers -= subscriber;
    }
}
