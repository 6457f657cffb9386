// Stand-in for BestHTTP's HTTPMultiPartForm: builds a multipart/form-data body of text fields and
// binary parts, and sets the request's Content-Type with its boundary.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BestHTTP.Forms
{
	public class HTTPMultiPartForm
	{
		private readonly string _boundary = "BestHTTP_" + System.Guid.NewGuid().ToString("N");
		private readonly List<KeyValuePair<string, byte[]>> _parts = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value)
		{
			_parts.Add(new KeyValuePair<string, byte[]>("name=\"" + fieldName + "\"\r\n", Encoding.UTF8.GetBytes(value ?? string.Empty)));
		}

		public void AddBinaryData(string fieldName, byte[] content)
		{
			_parts.Add(new KeyValuePair<string, byte[]>("name=\"" + fieldName + "\"; filename=\"" + fieldName + "\"\r\nContent-Type: application/octet-stream\r\n", content ?? new byte[0]));
		}

		public byte[] GetData()
		{
			var stream = new MemoryStream();
			foreach (var part in _parts)
			{
				byte[] head = Encoding.UTF8.GetBytes("--" + _boundary + "\r\nContent-Disposition: form-data; " + part.Key + "\r\n");
				stream.Write(head, 0, head.Length);
				stream.Write(part.Value, 0, part.Value.Length);
				stream.Write(new byte[] { 13, 10 }, 0, 2);
			}
			byte[] end = Encoding.UTF8.GetBytes("--" + _boundary + "--\r\n");
			stream.Write(end, 0, end.Length);
			return stream.ToArray();
		}

		public void PrepareRequest(HTTPRequest request)
		{
			request.SetHeader("Content-Type", "multipart/form-data; boundary=" + _boundary);
		}
	}
}
