/*
 * Shows an info screen whose content is fetched as Markdown and converted to HTML. Navigation
 * supplies the iata, id and lang parameters, and LoadContent fetches the data and sets RawHtml.
 * The RawHtml setter then pushes the HTML to the view through LoadHtmlHook.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Common;
using Prism.Navigation;
using MarkdownSharp;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.WebApi;
using FenriNix.WebApi.Models;

namespace FenriNix.ViewModels.InfoScreen
{
	public class InfoScreenPageViewModel : TalsarioBaseViewModel
	{
		readonly ITalsarioApi _api;

		string _rawHtml;

		public Action<string> LoadHtmlHook { get; set; }

		public string RawHtml
		{
			get => _rawHtml;
			set
			{
				// The hook runs only when the value changes; if no hook is attached yet, the HTML
				// is only stored.
				if (_rawHtml != value)
				{
					_rawHtml = value;
					LoadHtmlHook?.Invoke(_rawHtml);
				}
			}
		}

		public InfoScreenPageViewModel(IUIDispatcher dispatcher,
									   ITalsarioNavigation navigation,
		                               ITalsarioApi api) :
			base(dispatcher, navigation)
		{
			_api = api;
		}

		public override void OnAppearing()
		{

		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			try
			{
				var iata = (string)parameters["iata"];
				var id = (string)parameters["id"];
				var lang = (string)parameters["lang"];

				// LoadContent is not awaited and catches its own errors, so this catch only sees
				// failed parameter casts or lookups.
				LoadContent(iata, id, lang);
			}
			catch (Exception e)
			{
				ServiceLocator.Instance.CrashHandler.ReportError("Failed to get correct arguments for InfoScreenPageViewModel", e);
			}
		}

		async Task LoadContent(string iata, string id, string lang)
		{
			IsBusy = true;

			try
			{
				var data = await _api.GetInfoScreenData(lang, iata, id);
				// A null response or item leaves RawHtml unchanged, while IsBusy is still reset in
				// finally.
				if (data is not null && data.InfoScreenItem is not null)
				{
					string markdownText = data.InfoScreenItem.MainBody;

					var markdownOptions = new MarkdownOptions
					{ 
						AutoHyperlink = true,
						AutoNewlines = false,
						EncodeProblemUrlCharacters = false,
						LinkEmails = true,
						StrictBoldItalic = false
					};

					var markdown = new Markdown(markdownOptions);
					RawHtml = HtmlWrapped(markdown.Transform(markdownText));
				}
			}
            catch(Exception error)
            {
                ServiceLocator.Instance.CrashHandler.ReportError("Failed parse Markdown and generate HTML for Infor screen data.", error);
            }
			finally
			{
				IsBusy = false;
			}
		}

		string HtmlWrapped(string html)
        {
			// Wraps the text unless it both starts and ends with the html tags; "<p>Hi</p>"
			// becomes "<html><body><p>Hi</p></body></html>".
			if (!html.StartsWith("<html>", StringComparison.Ordinal) || !html.EndsWith("</html>", StringComparison.Ordinal))
			{
				html = "<html><body>" + html + "</body></html>";
            }
			return html;
        }
	}
}
