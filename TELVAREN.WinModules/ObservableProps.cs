/*
 * Wraps one value, or a pair of values, in objects that raise PropertyChanged on every assignment,
 * even when the value is unchanged. ObservablePropertyBase holds the event and raises it by name;
 * Prop<T> reports "Value", and PropProp<T,U> adds Value2.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TELVAREN.Utils
{
    public static class ObservableProps
    {
        public class Prop<T> : ObservablePropertyBase
        {
            internal T _value = default(T);

            public T Value 
            { 
                get { return _value; }
                set { _value = value; NotifyPropertyChanged(); }
            }

            /// <summary>
            /// Compares through object.Equals, so two nulls count as equal; self is read directly,
            /// so the left operand must not be null.
            /// </summary>
            public static bool operator ==(Prop<T> self, T other)
            {
                return Equals(self._value, other);
            }
            public static bool operator !=(Prop<T> self, T other)
            {
                return !Equals(self._value, other);
            }

            public void NotifyPropertyChanged()
            {
                NotifyPropertyChanged("Value");
            }
        }

        public class PropProp<T, U> : Prop<T>
        {
            internal U _value2 = default(U);

            public U Value2
            {
                get { return _value2; }
                set { _value2 = value; NotifyPropertyChanged(); }
            }

            /// <summary>
            /// Hides Prop&lt;T&gt;.NotifyPropertyChanged instead of overriding it: the Value2
            /// setter raises both names, but the inherited Value setter still calls Prop's version
            /// and raises only "Value".
            /// </summary>
            public void NotifyPropertyChanged()
            {
                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("Value2");
            }
        }

        public class ObservablePropertyBase : INotifyPropertyChanged
        {
            /// <summary>
            /// Starts with an empty delegate, so raising the event needs no null check when nothing
            /// has subscribed.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged = delegate { };
            internal void NotifyPropertyChanged(string propertyName)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
