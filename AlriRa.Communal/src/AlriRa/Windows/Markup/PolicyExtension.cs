/*
 * Passes a Policy value straight to the ValueMarkupExtension base through its constructor.
 */
using AlriRa.Live.Messenger;

namespace AlriRa.Windows.Markup
{
    public sealed class PolicyExtension : ValueMarkupExtension<Policy>
    {
        public PolicyExtension(Policy value)
            : base(value)
        {
        }
    }
}
