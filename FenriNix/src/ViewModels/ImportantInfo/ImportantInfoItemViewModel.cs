/*
 * Wraps one important-info item for display. The constructor copies the model's fields straight
 * into backing fields, so no change notifications fire during construction, while later setters
 * notify bound views. HtmlBody renders Body as a small HTML page, and ItemClickedCommand forwards
 * taps through MessagingCenter.
 */
using Prism.Commands;
using Prism.Mvvm;
using FenriNix.WebApi.Models;
using System;
using Xamarin.Forms;

namespace FenriNix.ViewModels.ImportantInfo
{
	public class ImportantInfoItemViewModel : BindableBase
	{
		string _headline;
		string _body;
		string _link;
		string _linkTitle;
		bool _urgent;
		string _lastUpdated;
		Guid _newsGuid;

		public ImportantInfoItemViewModel(ImportantInfoItemModel item)
		{
			_headline = item.HeadLine;
			_body = item.Body;
			_link = item.Link;
			_linkTitle = item.LinkTitle;
			_urgent = item.Urgent;
			_lastUpdated = item.LastUpdated;
			_newsGuid = item.NewsGuid;

			ItemClickedCommand = new DelegateCommand<object>(ItemClicked);
		}

		public DelegateCommand<object> ItemClickedCommand { get; private set; }

		public string Headline
		{
			get => _headline;
			set => SetProperty(ref _headline, value);
		}

		public string Body
		{
			get => _body;
			set => SetProperty(ref _body, value);
		}

		public string HtmlBody
        {
			// CRLF is replaced before bare LF so each Windows line break becomes a single <br>;
			// "a\r\nb\nc" becomes "a<br>b<br>c".
			get  => "<html><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/><body style=\"background-color:#FFC800;\">"+Body.Replace("\r\n", "<br>").Replace("\n", "<br>")+"</body></html>";
        }

		public string Link
		{
			get => _link;
			set => SetProperty(ref _link, value);
		}

		public string LinkTitle
		{
			get => _linkTitle;
			set => SetProperty(ref _linkTitle, value);
		}

		public bool Urgent
		{
			get => _urgent;
			set => SetProperty(ref _urgent, value);
		}

		public string LastUpdated
		{
			get => _lastUpdated;
			set => SetProperty(ref _lastUpdated, value);
		}

		public Guid NewsGuid
        {
			get => _newsGuid;
            set => SetProperty(ref _newsGuid, value);
        }

		public void ItemClicked(object parameter)
		{
			// The command parameter is sent as the sender under the message name
			// "ImportantInfoClicked", so subscribers must listen for that name and the parameter's
			// type.
			MessagingCenter.Send(parameter, "ImportantInfoClicked");
		}
	}
}
