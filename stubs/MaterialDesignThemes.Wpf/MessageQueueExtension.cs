// Stand-in for MaterialDesignThemes.Wpf: the {materialDesign:MessageQueue} markup extension, which hands out a new SnackbarMessageQueue.
using System.Windows.Markup;

namespace MaterialDesignThemes.Wpf
{
    [MarkupExtensionReturnType(typeof(SnackbarMessageQueue))]
    public class MessageQueueExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider) => new SnackbarMessageQueue();
    }
}
