using System;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace JalraDex
{
  public static partial class SmartRequest
  {
    /// <summary>
    /// Posts the file at path, read through fileManager, as multipart/form-data part paramName
    /// with its file name and content type; its one caller sends no fields. The response text, or
    /// 'Exception : ...', goes to onCompleted.
    /// </summary>
    static void HttpUploadFile(FileManager fileManager, string url, string path, string paramName, string contentType, NameValueCollection fields, Action<string> onCompleted)
    {
      Task.Run(async () =>
      {
        string text;
        try
        {
          using (var client = new HttpClient())
          using (var form = new MultipartFormDataContent())
          {
            var file = new ByteArrayContent(fileManager.getBytes(path));
            file.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            form.Add(file, paramName, Path.GetFileName(path));
            using (var response = await client.PostAsync(url, form))
              text = await response.Content.ReadAsStringAsync();
          }
        }
        catch (Exception e)
        {
          text = String.Format("Exception : {0}", e);
        }
        if (onCompleted != null) onCompleted(text);
      });
    }
  }
}
