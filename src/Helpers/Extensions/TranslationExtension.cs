/*
 * Supplies localized strings to markup by using Text as the key into an embedded resource table,
 * read in the current culture.
 */
using System.Reflection;
using System.Resources;

namespace TcIoTCommunicator.Helpers.Extensions;

[ContentProperty(nameof(Text))]
[AcceptEmptyServiceProvider]
public class TranslationExtension : IMarkupExtension
{
    private const string ResourceId = "TcIoTCommunicator.Resources.Localization.LocalizationV2";
    public string Text { get; set; }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        if (Text == null)
        {
            return null;
        }

        // A new ResourceManager is built on every call, and a missing key yields null.
        ResourceManager resourceManager = new(ResourceId, typeof(TranslationExtension).GetTypeInfo().Assembly);

        return resourceManager.GetString(Text, System.Globalization.CultureInfo.CurrentCulture);
    }
}
