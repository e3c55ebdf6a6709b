/*
 * Blob storage requests of the game's web services: each blob is addressed as
 * {apiUrl}/{container}/{blob}?token={token}. Every call runs asynchronously and hands its result,
 * or the failure as text, to its callback.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace Azure
{
  public static class RESTHelper
  {
    /// <summary>Base address of the blob store, set by WebServices.init.</summary>
    public static string apiUrl;
    /// <summary>Access token handed out at login, set by WebServices.setup.</summary>
    public static string token;

    internal static readonly HttpClient client = new HttpClient();

    internal static string BlobUrl(string container, string blob)
    {
      return string.Format("{0}/{1}/{2}?token={3}", apiUrl.TrimEnd('/'), container, blob, Uri.EscapeDataString(token ?? ""));
    }

    /// <summary>Sends the request; a status other than success throws.</summary>
    internal static async Task<HttpResponseMessage> Send(HttpMethod method, string container, string blob, HttpContent content = null)
    {
      var response = await client.SendAsync(new HttpRequestMessage(method, BlobUrl(container, blob)) { Content = content });
      response.EnsureSuccessStatusCode();
      return response;
    }
  }

  public static class AzureApi
  {
    /// <summary>Downloads the blob into the file local of fileManager, then answers "Success".</summary>
    public static void getFileAsync(FileManager fileManager, string local, string container, string blob, Action<string> onCompleted)
    {
      Run(async () =>
      {
        using (var response = await RESTHelper.Send(HttpMethod.Get, container, blob))
        using (var stream = fileManager.CreateFile(local))
          await response.Content.CopyToAsync(stream);
        return () => onCompleted("Success");
      }, e => onCompleted(e));
    }

    /// <summary>Downloads the blob into memory, then answers ("Success", bytes).</summary>
    public static void getFileAsync(string local, string container, string blob, Action<string, byte[]> onCompleted)
    {
      Run(async () =>
      {
        using (var response = await RESTHelper.Send(HttpMethod.Get, container, blob))
        {
          var bytes = await response.Content.ReadAsByteArrayAsync();
          return () => onCompleted("Success", bytes);
        }
      }, e => onCompleted(e, null));
    }

    /// <summary>Answers "Success-" followed by the blob's last write time.</summary>
    public static void getFileTimeAsync(string container, string blob, Action<string> onCompleted)
    {
      Run(async () =>
      {
        using (var response = await RESTHelper.Send(HttpMethod.Head, container, blob))
        {
          var time = response.Content.Headers.LastModified.GetValueOrDefault().ToString("o", CultureInfo.InvariantCulture);
          return () => onCompleted("Success-" + time);
        }
      }, e => onCompleted(e));
    }

    /// <summary>Uploads the file path of fileManager as the blob, then answers "Success".</summary>
    public static void sendFileAsync(FileManager fileManager, string path, string container, string blob, Action<string> onCompleted)
    {
      Run(async () =>
      {
        (await RESTHelper.Send(HttpMethod.Put, container, blob, new ByteArrayContent(fileManager.getBytes(path)))).Dispose();
        return () => onCompleted("Success");
      }, e => onCompleted(e));
    }

    public static void deleteBlobAsync(string container, string blob)
    {
      Run(async () =>
      {
        (await RESTHelper.Send(HttpMethod.Delete, container, blob)).Dispose();
        return () => { };
      }, e => { });
    }

    /// <summary>
    /// Runs the request in the background; its answer, or the failure as text, is handed on once.
    /// </summary>
    static void Run(Func<Task<Action>> request, Action<string> onFailed)
    {
      Task.Run(async () =>
      {
        Action answer;
        try
        {
          answer = await request();
        }
        catch (Exception e)
        {
          answer = () => onFailed(String.Format("Exception : {0}", e));
        }
        answer();
      });
    }
  }
}
