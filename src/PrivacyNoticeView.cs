/*
 * Shows a data protection declaration as a page whose single WebView renders one of two hard-coded
 * HTML documents, picked by the app's current theme. The constructor sets the localized title,
 * builds the content once, and subscribes to the theme helper's ThemeChanged event so that
 * InitContent runs again on every change. Each run creates a fresh WebView and StackLayout and
 * assigns them to Content, so the old view tree is replaced rather than restyled. The two HTML
 * fields are the only state the runs share.
 */
using Microsoft.Maui.Controls;
using TcIoTCommunicator.Helpers;
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator
{
    /// <summary>
    /// Holds no view fields; everything shown lives in Content, which InitContent overwrites, so
    /// any change to the page layout belongs in that method.
    /// </summary>
    public class PrivacyNoticeView : ContentPage
    {
        /// <summary>
        /// Full HTML fed to the WebView when the theme is anything other than Dark. Its inline
        /// style block sets a white body background, black text and a sans-serif font, because an
        /// HtmlWebViewSource brings no styling of its own and has no link to the app theme.
        /// </summary>
        private string htmlStringLightTheme = @"
<style type=""text/css"">
    body {
        font-family: sans-serif;
        background-color: white;
        color: black;
    }
</style>
<h1>Data protection declaration</h1>
<h2>Introduction</h2>
<p>The Privalix Automation GmbH & Co. KG (in the following: ""We"") is the entity responsible in terms of data protection for the collection, processing and use of personal data of users of the app as a provider of the app IoT Communicator (the ""app""). We take the protection of your privacy and your privacy very seriously. We collect, process and use your personal data only in accordance with the content of this privacy policy and applicable data protection laws.</p>
<p>With this privacy statement, we want to inform you, what personal information we collect about you in connection with the use of the app, process, and use.</p>
<p>Personal data for the purposes of this declaration are specific details about your personal or factual circumstances. This includes all information about your identity, such as your name, e-mail address, or postal address.  Information that can not be associated with your identity (such as the number of downloads or calls to the app) is not counted as personal information.</p>
<h2>Use the app</h2>
<p>You can use the app without having to reveal your identity.  For the use of the app, in particular no registration with us is necessary. We do not track who downloads or uses the app.</p>
<h2>Crash reports</h2>
<p>To the quality assurance and improvement of the app, we use a system for the automatic generation of visual studio mac crash reports (appcenter.ms) in the unlikely event that it comes to a crash of the app. By accepting this Data Privacy Policy, you give permission to the app to send crash report data via appcenter.ms to us.</p>

<p>To help us understand the causes of the crash as accurately as possible, the crash report also contains information about your device and its use, which may be used for your identification. However, your user name or your email address will not be transferred with the crash report. We also undertake no additional efforts to associate a crash to a particular user. It is your free choice whether you agree to the submission of crash reports.</p>
<h2>Further information</h2>
<p>Children and non-adolescents under 18 years of age should not transmit any personal data to us without the consent of their parents or legal guardians. We do not specifically request personal data of children or non-adolescents, collect them deliberately and do not pass them on to third parties.</p>

<p>For further information about our handling of personal data, please contact our data protection officer, which can be reached at info@privalix.com.</p>

<p>You have a right to receive information about your stored data, as well as, where appropriate, a right to correction, blocking or deletion of data. As a granted once by you may revoke your consent at any time freely with effect for the future. Likewise, any consent you have given, may be revoked at any time with effect for the future.</p>

<p>We reserve the right to change this privacy policy at any time with effect for the future. A current version is available directly through the app. Please check regularly for new versions of the app and find out about the applicable privacy statement.</p>

<p>As of this privacy policy: February 2017</p>";

        /// <summary>
        /// Counterpart used only when CurrentTheme equals AppTheme.Dark, with a black background
        /// and white text. Text edits to the declaration have to be made in both strings, because
        /// nothing derives one from the other.
        /// </summary>
        private string htmlStringDarkTheme = @"
<style type=""text/css"">
    body {
        font-family: sans-serif;
        background-color: black;
        color: white;
    }
</style>
<h1>Data protection declaration</h1>
<h2>Introduction</h2>
<p>The Privalix Automation GmbH & Co. KG (in the following: ""We"") is the entity responsible in terms of data protection for the collection, processing and use of personal data of users of the app as a provider of the app IoT Communicator (the ""app""). We take the protection of your privacy and your privacy very seriously. We collect, process and use your personal data only in accordance with the content of this privacy policy and applicable data protection laws.</p>
<p>With this privacy statement, we want to inform you, what personal information we collect about you in connection with the use of the app, process, and use.</p>
<p>Personal data for the purposes of this declaration are specific details about your personal or factual circumstances. This includes all information about your identity, such as your name, e-mail address, or postal address.  Information that can not be associated with your identity (such as the number of downloads or calls to the app) is not counted as personal information.</p>
<h2>Use the app</h2>
<p>You can use the app without having to reveal your identity.  For the use of the app, in particular no registration with us is necessary. We do not track who downloads or uses the app.</p>
<h2>Crash reports</h2>
<p>To the quality assurance and improvement of the app, we use a system for the automatic generation of crash reports (appcenter.ms) in the unlikely event that it comes to a crash of the app. By accepting this Data Privacy Policy, you give permission to the app to send crash report data via appcenter.ms to us.</p>

<p>To help us understand the causes of the crash as accurately as possible, the crash report also contains information about your device and its use, which may be used for your identification. However, your user name or your email address will not be transferred with the crash report. We also undertake no additional efforts to associate a crash to a particular user. It is your free choice whether you agree to the submission of crash reports.</p>
<h2>Further information</h2>
<p>Children and non-adolescents under 18 years of age should not transmit any personal data to us without the consent of their parents or legal guardians. We do not specifically request personal data of children or non-adolescents, collect them deliberately and do not pass them on to third parties.</p>

<p>For further information about our handling of personal data, please contact our data protection officer, which can be reached at info@privalix.com.</p>

<p>You have a right to receive information about your stored data, as well as, where appropriate, a right to correction, blocking or deletion of data. As a granted once by you may revoke your consent at any time freely with effect for the future. Likewise, any consent you have given, may be revoked at any time with effect for the future.</p>

<p>We reserve the right to change this privacy policy at any time with effect for the future. A current version is available directly through the app. Please check regularly for new versions of the app and find out about the applicable privacy statement.</p>

<p>As of this privacy policy: February 2017</p>";

        /// <summary>
        /// Builds the page eagerly, so a WebView exists before the page is first shown.
        /// </summary>
        public PrivacyNoticeView()
        {
            Title = LocalizationV2.LOCSettingsPrivacyNotice;
            // Renders once for the theme in effect now. The handler added below ignores sender and
            // arguments and rebuilds in full, so each raise of ThemeChanged yields one new
            // WebView.
            InitContent();

            // Re-initialize if Theme changed
            AppThemeHelper.Instance.ThemeChanged += (_, _) => InitContent();
        }

        /// <summary>
        /// Chooses the HTML by comparing CurrentTheme with AppTheme.Dark: for example, Dark gives
        /// htmlStringDarkTheme, while Light or any other value falls back to htmlStringLightTheme.
        /// Calling it again discards the previous WebView together with its scroll position.
        /// </summary>
        private void InitContent()
        {
            // Fill lets the WebView take the vertical space its parent grants. The HTML is passed
            // inline, so no file is loaded to show the page.
            WebView webView = new()
            {
                VerticalOptions = LayoutOptions.Fill,
                Source = new HtmlWebViewSource
                {
                    Html = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? htmlStringDarkTheme : htmlStringLightTheme
                }
            };

            // Assigning a new StackLayout that wraps the WebView replaces the page's whole visual
            // tree in one step.
            Content = new StackLayout
            {
                Children =
                {
                    webView
                }
            };
        }
    }
}
