/*
 * Forces an Entry's text into a fixed format. Each character of Mask other than 'X' is a literal,
 * recorded with its position. On each text change, text longer than the mask loses its last
 * character. Every literal is inserted at its position once the text is long enough and holds a
 * different character there. An empty mask disables all of this.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace SydeVex.Behaviours
{
    public class MaskedBehavior : Behavior<Entry>
    {
        public string Mask
        {
            get => _mask;
            set
            {
                _mask = value;
                SetPositions();
            }
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            // For example, mask "XXX-XX" gives the map {3: '-'}.
            var p = new Dictionary<int, char>();
            for (var i = 0; i < Mask.Length; i++)
            {
                if (Mask[i] != 'X')
                {
                    p.Add(i, Mask[i]);
                }
            }

            _positions = p;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as Entry;
            var text = entry.Text;

            if (string.IsNullOrWhiteSpace(text) || _positions == null) return;
            if (text.Length > _mask.Length)
            {
                // Assigning Text raises TextChanged again, so the handler runs once more on the
                // shortened text.
                entry.Text = text.Remove(text.Length - 1);
                return;
            }

            foreach (var p in _positions)
            {
                // Skips literals past the end of the current text.
                if (text.Length < p.Key + 1) continue;
                var c = p.Value.ToString();
                // Typing "1234" with mask "XXX-XX": position 3 holds '4', not '-', so the text
                // becomes "123-4". Each insertion shifts the following characters right.
                if (text.Substring(p.Key, 1) != c)
                    text = text.Insert(p.Key, c);
            }

            // Assigning only on change stops the event from firing again for text that already
            // fits the mask.
            if (entry.Text != text)
                entry.Text = text;
        }

        private string _mask = "";
        private IDictionary<int, char> _positions;
    }
}
