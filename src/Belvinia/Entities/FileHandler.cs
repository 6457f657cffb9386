/*
 * Describes a stored file by path and MIME type and downloads its bytes on demand. DownloadContent
 * sends a GET to path through the replaceable RequestFactory. When a response arrives with a
 * status below 400, it stores it in _contentResponse before calling back. Content, ContentAsText
 * and ContentAsImage all read that stored response, so they need a successful download first. Text
 * is cached once, with byte-order marks trimmed from both ends.
 */
using System;
using System.Collections.Generic;
using Belvinia.Request;

namespace Belvinia.Entities {
	[Serializable]
	public class FileHandler : Resource {

		/// <summary>
		/// The Unicode byte-order mark, which Trim strips from the start and end of the downloaded
		/// text.
		/// </summary>
		private static readonly char[] UTFBOM = new char[] { '\uFEFF' };

		private IResponse _contentResponse;
		private string _textContentStripped;

		public FileHandler() {
			// Default factory; callers may assign another through RequestFactory before calling
			// DownloadContent.
			RequestFactory = new BelviniaHttpRequestFactory();
		}

		public string path { get; set; }
		public string mimetype { get; set; }

		[JsonIgnore]
		public IRequestFactory RequestFactory { get; set; }

		[JsonIgnore]
		public byte[] Content {
			get { return _contentResponse.Body; }
		}

		[JsonIgnore]
		public string ContentAsText {
			// Gives null when nothing has been downloaded or the body has no text.
			get {
				_trimUTFBOM();
				return _textContentStripped;
			}
		}

		[JsonIgnore]
		public UnityEngine.Texture2D ContentAsImage {
			get {
				return _contentResponse.BodyAsImage;
			}
		}

		[JsonIgnore]
		public override string TypeInFilter { get { return "File"; } }

		/// <summary>
		/// Downloads the content.
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void DownloadContent(Action callback = null, Action<Exception> errorCallback = null) {
			try {
				// A missing or malformed path throws here and goes to errorCallback, as does a
				// download with no response or an error status.
				IRequest request = RequestFactory.CreateRequestObject(new Uri(path), BestHTTP.HTTPMethods.Get, null);
				request.Send(
					(innerRequest, innerResponse) => {
						if (innerResponse == null || !innerResponse.IsReceived) {
							CallbackTools.NotifyError(new ServerUnreachableException("No internet connection."), errorCallback);
							return;
						}
						if (innerResponse.StatusCode >= 400) {
							CallbackTools.NotifyError(BaseException.FromResponse(innerResponse.BodyAsText, innerResponse.StatusCode), errorCallback);
							return;
						}
						_contentResponse = innerResponse;
						CallbackTools.Call(callback);
					});

			} catch (Exception ex) {
				CallbackTools.NotifyError(ex, errorCallback);
			}
		}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = base.ToDictionary(skipNulls);

			AddValueToDictionary("path", path, skipNulls, ref dict);
			AddValueToDictionary("mimetype", mimetype, skipNulls, ref dict);

			return dict;
		}

		private void _trimUTFBOM() {
			// save the stripped string so we dont' do it every time
			if (_textContentStripped == null) {
				if (_contentResponse == null || _contentResponse.BodyAsText == null) {
					return;
				}
				// Once set, the cached text is kept: a later download does not refresh it because
				// the field is no longer null.
				_textContentStripped = _contentResponse.BodyAsText.Trim(UTFBOM);
			}
		}
	}
}
