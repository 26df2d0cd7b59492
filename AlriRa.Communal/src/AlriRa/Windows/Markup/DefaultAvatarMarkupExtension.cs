using System;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlriRa.Windows.Markup
{
    /// <summary>
    /// XAML中用于获取框架默认头像的标记扩展。
    /// </summary>
    [MarkupExtensionReturnType(typeof(ImageSource))]
    public sealed class DefaultAvatarMarkupExtension : MarkupExtension
    {
        /// <summary>
        /// 默认头像的URI。
        /// </summary>
        private const string DEFAULT_AVATAR_URI = "pack://application:,,,/AlriRa.Resource;component/Images/默认头像.png";

        /// <summary>
        /// 实例化一个<see cref="DefaultAvatarMarkupExtension"/>类型的对象。
        /// </summary>
        public DefaultAvatarMarkupExtension()
        {
        }

        /// <summary>
        /// 当在派生类中实现时，返回用作此标记扩展的目标属性值的对象。
        /// </summary>
        /// <param name="serviceProvider">可为标记扩展提供服务的服务提供程序帮助程序。</param>
        /// <returns>设置为标记扩展目标属性值的对象。 例如，如果标记扩展被设置为 <see cref="System.Windows.Controls.Button.Content"/> 属性值，则 <see cref="MarkupExtension.ProvideValue(System.IServiceProvider)"/> 返回的值为分配给 <see cref="System.Windows.Controls.Button.Content"/> 属性的值。</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // An image is built only when the provider supplies IProvideValueTarget; otherwise the
            // extension itself is returned. Each call creates a new frame from the
            // AlriRa.Resource assembly.
            return serviceProvider is IProvideValueTarget
                ? BitmapFrame.Create(new Uri(DEFAULT_AVATAR_URI, UriKind.Absolute))
                : this;
        }
    }
}
