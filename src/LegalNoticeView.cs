/*
 * Shows a legal notice as an HTML page inside a WebView. The page picks one of two prebuilt HTML
 * strings by the current app theme, and rebuilds its content each time the shared theme helper
 * raises its change event. Both strings are interpolated when the page instance is created. That
 * is when the localized headings and labels are fixed into the markup.
 */
using TcIoTCommunicator.Resources.Localization;
using TcIoTCommunicator.Helpers;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;

namespace TcIoTCommunicator
{
    public class LegalNoticeView : ContentPage
    {
        /// <summary>
        /// This is an interpolated verbatim string, so the localized values are read once, when the
        /// page is constructed. A language change shows only in a page created afterwards. Doubled
        /// braces in the CSS produce literal braces, and doubled quotes produce literal quotes. The
        /// string.Format calls put a fixed value into the placeholder of a localized template.
        /// </summary>
        private string htmlStringLightTheme =
$@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Strict//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd""> 
<html xmlns=""http://www.w3.org/1999/xhtml"" xml:lang=""en"" lang=""en""> 
    <head> 
        <meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"" />
        <style type=""text/css"">
            body {{
                font-family: sans-serif;
                background-color: white;
                color: black;
            }}
            pre {{
                background-color: #E5E9EC;
                color: black;
                padding: 1em;
                white-space: pre-wrap;
            }}
        </style>
        <title>{LocalizationV2.LOCSettingsLegalNotice}</title>
    </head>
    
    <body>
    <h3>{LocalizationV2.LOCLegalNoticeHeadline}</h3>
    
    
    <ul>
        <li>Privalix Automation GmbH & Co. KG</li>
    </ul>
    <pre>
{LocalizationV2.LOCLegalNoticeStreet}
12345 Musterstadt
{LocalizationV2.LOCLegalNoticeGermany}

{string.Format(LocalizationV2.LOCLegalNoticePhone, "+ 49 (0) 12 34 / 5 67 - 0")}
Fax:	+ 49 (0) 12 34 / 5 67 - 1 99
info@company.example 
www.company.example 
    </pre>

    <ul>
        <li>{LocalizationV2.LOCLegalNoticeCommercialRegister}</li>
    </ul>
    <pre>
{LocalizationV2.LOCLegalNoticeRegisterCourt} Musterstadt HRA 1234 
{string.Format(LocalizationV2.LOCLegalNoticeVatId, "DE 123456789")}
    </pre>

    <ul>
        <li>{LocalizationV2.LOCLegalNoticeRepresented}</li>
    </ul>
    <pre>
Muster Verwaltungs GmbH
{LocalizationV2.LOCLegalNoticeDirector} Dipl.-Phys. Max Mustermann
{LocalizationV2.LOCLegalNoticeRegisterCourt} Musterstadt HRB 5678
    </pre>
    
  </body>
</html>";

        /// <summary>
        /// The markup is the same as the light version. Only the body colors and the pre background
        /// differ, so any change to the text must be made in both strings.
        /// </summary>
        private string htmlStringDarkTheme =
$@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Strict//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd""> 
<html xmlns=""http://www.w3.org/1999/xhtml"" xml:lang=""en"" lang=""en""> 
    <head> 
        <meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"" />
        <style type=""text/css"">
            body {{
                font-family: sans-serif;
                background-color: black;
                color: white;
            }}
            pre {{
                background-color: #AEB3B8;
                color: black;
                padding: 1em;
                white-space: pre-wrap;
            }}
        </style>
        <title>{LocalizationV2.LOCSettingsLegalNotice}</title>
    </head>
    
    <body>
    <h3>{LocalizationV2.LOCLegalNoticeHeadline}</h3>
    
    
    <ul>
        <li>Privalix Automation GmbH & Co. KG</li>
    </ul>
    <pre>
{LocalizationV2.LOCLegalNoticeStreet}
12345 Musterstadt
{LocalizationV2.LOCLegalNoticeGermany}

{string.Format(LocalizationV2.LOCLegalNoticePhone, "+ 49 (0) 12 34 / 5 67 - 0")}
Fax:	+ 49 (0) 12 34 / 5 67 - 1 99
info@company.example 
www.company.example 
    </pre>

    <ul>
        <li>{LocalizationV2.LOCLegalNoticeCommercialRegister}</li>
    </ul>
    <pre>
{LocalizationV2.LOCLegalNoticeRegisterCourt} Musterstadt HRA 1234 
{string.Format(LocalizationV2.LOCLegalNoticeVatId, "DE 123456789")}
    </pre>

    <ul>
        <li>{LocalizationV2.LOCLegalNoticeRepresented}</li>
    </ul>
    <pre>
Muster Verwaltungs GmbH
{LocalizationV2.LOCLegalNoticeDirector} Dipl.-Phys. Max Mustermann
{LocalizationV2.LOCLegalNoticeRegisterCourt} Musterstadt HRB 5678
    </pre>
    
  </body>
</html>";

        public LegalNoticeView()
        {
            // This sets the page title from the same localized string used as the HTML title.
            Title = LocalizationV2.LOCSettingsLegalNotice;
            // Content is built before the theme handler is attached, so the page has a WebView as
            // soon as it is constructed.
            InitContent();
            // Update content if theme has changed
            AppThemeHelper.Instance.ThemeChanged += (_, _) =>
            {
                // The handler captures this page; the singleton holds it weakly, so closed pages
                // can be collected.
                InitContent();
            };
        }

        /// <summary>
        /// Each call creates a new HtmlWebViewSource, Grid and WebView and replaces the page
        /// content, instead of changing the existing WebView's source. The constructor calls it,
        /// and so does every theme change. Any theme other than Dark, including an unspecified one,
        /// gets the light markup.
        /// </summary>
        void InitContent()
        {
            // Init html-file as markup string
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            // Depending on theme use custom html  files
            htmlSource.Html = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? htmlStringDarkTheme : htmlStringLightTheme;
            // The WebView is wrapped in a Grid with a single child, so it fills the page.
            Grid webViewContent =
                    new Grid
                    {
                        Children =
                        {
                            new WebView
                            {
                                // The WebView renders the markup string directly, so no HTML file
                                // is loaded.
                                Source = htmlSource,
                            }
                        }
                    };
            // Assigning Content drops the previously built Grid and its WebView.
            Content = webViewContent;
        }
    }
}
