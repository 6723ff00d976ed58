/*
 * Wraps Unity WWW requests to the game API and to a separate NotGaming endpoint as UniRx
 * observables. The public Get and Post methods build the URL, take headers from CreateHeader, and
 * serialize POST bodies to UTF-8 JSON. They then hand a new WWW to a coroutine through
 * Observable.FromCoroutine, so nothing is sent until subscription and each subscription sends its
 * own request. The FetchApiResult coroutines wait for completion and inflate gzip bodies. They
 * unwrap the ApiActionResult envelope and map its error codes to the exception types declared at
 * the end. The typed variant also checks a response token against X-RESPONSETOKEN, while FetchText
 * and FetchBytes serve the NotGaming GET with optional progress reporting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Configuration;
using Assets.Scripts.Core.Serialization;
using Assets.Scripts.Core.Utility;
using Ionic.Zlib;
using UniRx;
using UnityEngine;
using System.Linq;
using Core.DeviceModelSettings;
using Burst.Shared;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Debug = UnityEngine.Debug;

/// <summary>
/// API通信に使用するメソッドを提供します。
/// </summary>
public static class ObservableAPI
{
    /// <summary>
    /// サーバへのAPIアクセス先を生成します。
    /// </summary>
    /// <param name="path">パス。</param>
    /// <returns>生成したURI。</returns>
    public static string BuildApiUrl(string path)
    {
        // Delegates to the platform overload with the running player's platform; all four game-API
        // Get and Post methods below resolve their URL through this overload.
        return BuildApiUrl(Application.platform, path);
    }

    /// <summary>
    /// サーバへのAPIアクセス先を生成します。
    /// </summary>
    /// <param name="platform">アクセスプラットフォーム。</param>
    /// <param name="path">パス。</param>
    /// <returns>生成したURI。</returns>
    static string BuildApiUrl(RuntimePlatform platform, string path)
    {
        // iOS has its own server URL; every other platform, including the editor, uses the
        // Android one.
        switch (platform)
        {
            case RuntimePlatform.Android:
                return ClientSettings.BuildAndroidApiUrl(path);
            case RuntimePlatform.IPhonePlayer:
                return ClientSettings.BuildIosApiUrl(path);
            default:
                return ClientSettings.BuildAndroidApiUrl(path);
        }
    }

    /// <summary>
    /// API通信を行います。
    /// </summary>
    /// <param name="path">APIアクセスパス。</param>
    /// <returns>Observable。</returns>
    public static IObservable<Unit> GetApiAsync(string path)
    {
        // The URL is resolved once when the observable is built, but the headers and WWW are
        // created inside the factory, so every subscription issues a fresh request.
        var url = BuildApiUrl(path);
        return Observable.FromCoroutine<Unit>((observer, cancellation) =>
        {
            // A null body makes WWW issue a GET; CreateHeader receives the full built URL, which
            // it uses for the access token.
            var www = new WWW(url, null, ObservableAPI.CreateHeader(url));
            // Binds to the non-generic FetchApiResult, which only signals success or a mapped
            // error and never emits the response payload.
            return FetchApiResult(www, observer, cancellation);
        });
    }

    /// <summary>
    /// API通信を行い、結果を受け取ります。
    /// </summary>
    /// <typeparam name="TResponse">結果の型。</typeparam>
    /// <param name="path">APIアクセスパス。</param>
    /// <returns>Observable。</returns>
    public static IObservable<TResponse> GetApiAsync<TResponse>(string path)
        where TResponse : class
    {
        var url = BuildApiUrl(path);

        return Observable.FromCoroutine<TResponse>((observer, cancellation) =>
        {
            var www = new WWW(url, null, ObservableAPI.CreateHeader(url));
            // Because the observer is IObserver<TResponse>, this binds to FetchApiResult<T>, which
            // deserializes the payload and verifies the response token.
            return FetchApiResult(www, observer, cancellation);
        });
    }

    /// <summary>
    /// API通信を行います。
    /// </summary>
    /// <typeparam name="TParameter">パラメタの型。</typeparam>
    /// <param name="path">APIアクセスパス。</param>
    /// <param name="data">POSTデータ。</param>
    /// <returns>Observable。</returns>
    public static IObservable<Unit> PostApiAsync<TParameter>(string path, TParameter data)
        where TParameter : class
    {
        var url = BuildApiUrl(path);

        // The data object is passed so the access token can take the POST parameters into account
        // when data implements IPostParameter.
        var headers = ObservableAPI.CreateHeader(url, data);
        // Set after CreateHeader, so Content-Type is present even when CreateHeader returned an
        // empty dictionary because GlobalObject.Instance is null.
        headers["Content-Type"] = "application/json";

        // The body is serialized once at call time, so every subscription or resubscription posts
        // the same bytes regardless of later changes to data.
        var json = DefaultSerializer.Serialize(data);
        var body = Encoding.UTF8.GetBytes(json);

        return Observable.FromCoroutine<Unit>((observer, cancellation) =>
        {
            // A non-null body makes WWW send a POST with the given headers.
            var www = new WWW(url, body, headers);
            return FetchApiResult(www, observer, cancellation);
        });
    }

    /// <summary>
    /// NotGaming APIを呼び出しを行います。
    /// </summary>
    /// <param name="path">APIアクセスパス。</param>
    /// <returns>Observable。</returns>
    public static IObservable<string> GetNotGamingApiAsync(string path)
    {
        // The NotGaming endpoint uses its own base URL and none of the authorization, version or
        // platform headers that CreateHeader builds.
        var url = ClientSettings.BuildNotGamingApiUrl(path);

        // On this branch the bytes are fetched raw and the Select below inflates them without
        // checking Content-Encoding, so the response is expected to be gzip whenever gzip is
        // enabled.
        if (ClientSettings.CanUseGzipForWww())
        {
            var headers = new Dictionary<string, string>
            {
                {"Accept-Encoding", "gzip"}
            };

            return Observable.FromCoroutine<byte[]>((observer, cancellation) =>
                {
                    var www = new WWW(url, null, headers);
                    // No progress reporter is passed, so FetchBytes waits on the WWW in a single
                    // yield.
                    return FetchBytes(www, observer, null, cancellation);
                })
                .Select(bytes =>
                {
                    // A body that is not a valid gzip stream throws here, and the Select turns
                    // that into OnError on the returned observable.
                    using (var ms = new MemoryStream(bytes))
                    using (var gzip = new GZipStream(ms, CompressionMode.Decompress))
                    using (var sr = new StreamReader(gzip, Encoding.UTF8))
                    {
                        return sr.ReadToEnd();
                    }
                });
        }

        return Observable.FromCoroutine<string>((observer, cancellation) =>
        {
            var www = new WWW(url);
            return FetchText(www, observer, null, cancellation);
        });
    }

    /// <summary>
    /// NotGaming APIを呼び出しを行います。
    /// </summary>
    /// <typeparam name="TParameter">パラメタの型。</typeparam>
    /// <param name="path">APIアクセスパス。</param>
    /// <param name="data">POSTデータ。</param>
    /// <returns>Observable。</returns>
    public static IObservable<Unit> PostNotGamingApiAsync<TParameter>(string path, TParameter data)
        where TParameter : class
    {
        var url = ClientSettings.BuildNotGamingApiUrl(path);

        // Only Content-Type is sent; no Authorization or access token headers are added to
        // NotGaming posts.
        var headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/json";

        var json = DefaultSerializer.Serialize(data);
        var body = Encoding.UTF8.GetBytes(json);

        var stream = Observable.FromCoroutine<Unit>((observer, cancellation) =>
        {
            var www = new WWW(url, body, headers);
            // FetchNotGamingApiResult decides success only from the transport error and never
            // reads the response body.
            return FetchNotGamingApiResult(www, observer, cancellation);
        })
        .Timeout(TimeSpan.FromSeconds(15));

        return stream.OnErrorRetry<Unit, Exception>( _ => { /* nop */ }, 5, TimeSpan.FromSeconds(15));
    }

    /// <summary>
    /// API通信を行い、結果を受け取ります。
    /// </summary>
    /// <typeparam name="TParameter">パラメタの型。</typeparam>
    /// <typeparam name="TResponse">結果の型。</typeparam>
    /// <param name="path">APIアクセスパス。</param>
    /// <param name="data">POSTデータ。</param>
    /// <returns>Observable。</returns>
    public static IObservable<TResponse> PostApiAsync<TParameter, TResponse>(string path, TParameter data)
        where TParameter : class
        where TResponse : class
    {
        var url = BuildApiUrl(path);

        // Passing data lets the access token cover the POST parameters; the Content-Type line that
        // follows is added even to an empty header set.
        var headers = ObservableAPI.CreateHeader(url, data);
        headers["Content-Type"] = "application/json";

        var json = DefaultSerializer.Serialize(data);
        var body = Encoding.UTF8.GetBytes(json);

        // Typed with IObserver<TResponse>, so the call inside binds to FetchApiResult<T> and the
        // response is deserialized and token-checked.
        Func<IObserver<TResponse>, CancellationToken, IEnumerator> func = (observer, cancellation) =>
        {
            var www = new WWW(url, body, headers);
            return FetchApiResult(www, observer, cancellation);
        };

        return Observable.FromCoroutine<TResponse>(func);
    }

    /// <summary>
    /// HTTPヘッダを生成する。
    /// </summary>
    /// <param name="path">アクセス先。</param>
    /// <param name="data">POST時のデータ。</param>
    /// <returns>HTTPヘッダ。</returns>
    public static Dictionary<string, string> CreateHeader(string path, object data = null)
    {
        // Without GlobalObject there is no device identity, so an empty dictionary is returned,
        // with no auth, version, platform or gzip headers at all.
        if(GlobalObject.Instance == null)
        {
            return new Dictionary<string, string>();
        }

        var headers = new Dictionary<string, string>();
        
        // Authorization and X-AccessToken are added only when DeviceGuid is set; the version,
        // platform and gzip headers below are added either way.
        if(GlobalObject.Instance.DeviceGuid != null)
        {
            // Basic credentials are DeviceGuid and DevicePassword joined by a colon, ASCII-encoded
            // and Base64-encoded; for guid g and password p the encoded text is "g:p".
            headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(
                string.Format("{0}:{1}", GlobalObject.Instance.DeviceGuid, GlobalObject.Instance.DevicePassword)));

            // The as cast yields null when data is null or does not implement IPostParameter, and
            // that null is passed on to CreatePostToken unchanged.
            var param = (data as IPostParameter);
            // The callers in this class pass the full built URL as path, so the token is computed
            // over the URL the WWW actually requests.
            headers["X-AccessToken"] = AuthLogic.CreatePostToken(
                GlobalObject.Instance.DeviceGuid,
                path,
                param);
        }

        headers["X-AppVersion"] = ClientSettings.GetAppVersion();
        // X-Platform carries the numeric string from GetClientPlatform, for example "1" on iOS.
        headers["X-Platform"] = GetClientPlatform(Application.platform);

        if (ClientSettings.CanUseGzipForWww())
        {
            // Only advertises gzip; FetchApiResult inflates a body only when the response's
            // CONTENT-ENCODING header is gzip.
            headers["Accept-Encoding"] = "gzip";
        }

        return headers;
    }

    /// <summary>
    /// NotGaming API接続を行います。
    /// </summary>
    /// <param name="www">WWW。</param>
    /// <param name="observer">Observer。</param>
    /// <param name="cancel">キャンセルするトークン。</param>
    /// <returns>処理結果。</returns>
    static IEnumerator FetchNotGamingApiResult(WWW www, IObserver<Unit> observer, CancellationToken cancel)
    {
        // The using block disposes the WWW on every exit, including the early yield break on
        // cancellation.
        using (www)
        {
            www.threadPriority = ThreadPriority.Low;
            // Polls once per frame and stops waiting as soon as cancellation is requested, even if
            // the request is still in flight.
            while (!www.isDone && !cancel.IsCancellationRequested)
            {
                yield return null;
            }

            try
            {
                if (cancel.IsCancellationRequested)
                {
                    // A cancelled subscription receives no further notification, neither OnNext
                    // nor OnError.
                    yield break;
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    observer.OnError(new WWWErrorException(www));
                }
                else
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
            }
        }
    }

    /// <summary>
    /// API通信を行います。
    /// </summary>
    /// <param name="www">WWW。</param>
    /// <param name="observer">Observer。</param>
    /// <param name="cancel">キャンセルするトークン。</param>
    /// <returns>処理結果。</returns>
    static IEnumerator FetchApiResult(WWW www, IObserver<Unit> observer, CancellationToken cancel)
    {
        using (www)
        {
            // デバイス特有の対処を行う
            var deviceModelSettings = DeviceModelSettingsFactory.Create(GlobalObject.DeviceModel);
            // The settings object is chosen from GlobalObject.DeviceModel and applied to this WWW
            // before waiting; the generic overload below does not apply it.
            deviceModelSettings.WwwSetting(www);

            // Yielding the WWW resumes the coroutine only once the request finishes; cancellation
            // is checked afterwards, so a cancelled request still runs to completion before the
            // coroutine stops silently.
            while (!www.isDone)
            {
                yield return www;
            }

            try
            {
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    observer.OnError(new WWWErrorException(www));
                }
                else
                {
                    // Setup resopnse body string.
                    string json;

                    if (ClientSettings.CanUseGzipForWww() && www.responseHeaders.ContainsKey("CONTENT-ENCODING") && www.responseHeaders["CONTENT-ENCODING"] == "gzip")
                    {
                        using (var ms = new MemoryStream(www.bytes))
                        using (var gzip = new GZipStream(ms, CompressionMode.Decompress))
                        using (var sr = new StreamReader(gzip, Encoding.UTF8))
                        {
                            json = sr.ReadToEnd();
                        }
                    }
                    else
                    {
                        json = www.text;
                    }

                    // Deserialize.
                    var data = DefaultSerializer.Deserialize<ApiActionResult>(json);
                    // HasError marks a server-side failure inside a transport success; the numeric
                    // ApiErrorCode is cast to the enum and mapped to a dedicated exception type.
                    if (data.HasError)
                    {
                        // For example, Maintenance becomes ApiMaintenanceException, while a code
                        // matched by neither switch becomes ApiHandledErrorException whose message
                        // ends with a new line and エラーコード[n] holding the raw code.
                        switch ((ApiErrorCode) data.ApiErrorCode)
                        {
                            case ApiErrorCode.None:
                                // An error flagged with code None still fails, carrying the
                                // server's message unchanged.
                                observer.OnError(new ApiHandledErrorException(data.ErrorMessage));
                                break;
                            case ApiErrorCode.Maintenance:
                                observer.OnError(new ApiMaintenanceException(data.ErrorMessage));
                                break;
                            case ApiErrorCode.VersionUpdate:
                                // The forced-update URL is stored in ApiUtil before OnError so
                                // handlers of ApiForcedUpdateException can read it; without the
                                // header it is set to an empty string.
                                ApiUtil.ForcedUpdateUrl = !www.responseHeaders.ContainsKey("X-FORCEDUPDATEURL") ? string.Empty : www.responseHeaders["X-FORCEDUPDATEURL"];
                                observer.OnError(new ApiForcedUpdateException(data.ErrorMessage));
                                break;
                            case ApiErrorCode.ServerRecycling:
                                observer.OnError(new ServerRecyclingException(data.ErrorMessage));
                                break;
                            default:
                                // Codes outside the first four cases are switched on again, so
                                // RedirectTop and UserDataTransferred still get their own
                                // exceptions and everything else falls to the generic one.
                                switch ((ApiErrorCode)data.ApiErrorCode)
                                {
                                    case ApiErrorCode.RedirectTop:
                                        observer.OnError(new ApiRedirectTopException(data.ErrorMessage));
                                        break;
                                    case ApiErrorCode.UserDataTransferred:
                                        observer.OnError(new ApiUserDataTransferredException(data.ErrorMessage));
                                        break;
                                    default:
                                        // With message m and code 42 the resulting message is m, a
                                        // new line, then エラーコード[42].
                                        observer.OnError(new ApiHandledErrorException(data.ErrorMessage + Environment.NewLine + string.Format("エラーコード[{0}]", data.ApiErrorCode)));
                                        break;
                                }
                                break;
                        }
                    }
                    else
                    {
                        if (cancel.IsCancellationRequested)
                        {
                            yield break;
                        }

                        // No payload is emitted; this overload never reads ApiActionResult.Data.
                        observer.OnNext(Unit.Default);
                        observer.OnCompleted();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while decompressing, deserializing or reading headers are sent to the
                // observer instead of escaping the coroutine.
                observer.OnError(ex);
            }
        }
    }

    /// <summary>
    /// API通信を行い、結果を受け取ります。
    /// </summary>
    /// <typeparam name="T">結果の型。</typeparam>
    /// <param name="www">WWW。</param>
    /// <param name="observer">Observer。</param>
    /// <param name="cancel">キャンセルするトークン。</param>
    /// <returns>処理結果。</returns>
    static IEnumerator FetchApiResult<T>(WWW www, IObserver<T> observer, CancellationToken cancel)
        where T : class
    {
        using (www)
        {
            // Unlike the non-generic overload, no device-model settings are applied to this WWW
            // before waiting.
            while (!www.isDone)
            {
                yield return www;
            }

            try
            {
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    observer.OnError(new WWWErrorException(www));
                }
                else
                {
                    // Setup resopnse body string.
                    string json;

                    if (ClientSettings.CanUseGzipForWww() && www.responseHeaders.ContainsKey("CONTENT-ENCODING") && www.responseHeaders["CONTENT-ENCODING"] == "gzip")
                    {
                        using (var ms = new MemoryStream(www.bytes))
                        using (var gzip = new GZipStream(ms, CompressionMode.Decompress))
                        using (var sr = new StreamReader(gzip, Encoding.UTF8))
                        {
                            json = sr.ReadToEnd();
                        }
                    }
                    else
                    {
                        json = www.text;
                    }

                    // Deserialize.
                    var data = DefaultSerializer.Deserialize<ApiActionResult>(json);
                    if (data.HasError)
                    {
                        switch ((ApiErrorCode)data.ApiErrorCode)
                        {
                            case ApiErrorCode.None:
                                observer.OnError(new ApiHandledErrorException(data.ErrorMessage));
                                break;
                            case ApiErrorCode.Maintenance:
                                observer.OnError(new ApiMaintenanceException(data.ErrorMessage));
                                break;
                            case ApiErrorCode.VersionUpdate:
                                ApiUtil.ForcedUpdateUrl = !www.responseHeaders.ContainsKey("X-FORCEDUPDATEURL") ? string.Empty : www.responseHeaders["X-FORCEDUPDATEURL"];
                                observer.OnError(new ApiForcedUpdateException(data.ErrorMessage));
                                break;
                            case ApiErrorCode.ServerRecycling:
                                observer.OnError(new ServerRecyclingException(data.ErrorMessage));
                                break;
                            default:
                                switch ((ApiErrorCode)data.ApiErrorCode)
                                {
                                    case ApiErrorCode.RedirectTop:
                                        observer.OnError(new ApiRedirectTopException(data.ErrorMessage));
                                        break;
                                    case ApiErrorCode.UserDataTransferred:
                                        observer.OnError(new ApiUserDataTransferredException(data.ErrorMessage));
                                        break;
                                    default:
                                        observer.OnError(new ApiHandledErrorException(data.ErrorMessage + Environment.NewLine + string.Format("エラーコード[{0}]", data.ApiErrorCode)));
                                        break;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Data is turned back into text with ToString and deserialized a second
                        // time, this time into T.
                        var apiResult = DefaultSerializer.Deserialize<T>(data.Data.ToString());
                        // Only results implementing IApiResultDto go through the response token
                        // check below; other types are emitted unchecked.
                        var apiResultDto = apiResult as IApiResultDto;

                        // Checked before the DTO test, so a missing GlobalObject turns every
                        // successful response, DTO or not, into ApiRedirectTopException.
                        if (GlobalObject.Instance == null)
                        {
                            observer.OnError(new ApiRedirectTopException(String.Join(Environment.NewLine,
                                new [] {"エラーが発生しました。", "TOPまで戻って再度操作お願いします。"})));
                        }
                        else if (apiResultDto != null)
                        {
                            // A DTO result without an X-RESPONSETOKEN header is rejected as
                            // tampered and the coroutine ends.
                            if (!www.responseHeaders.ContainsKey("X-RESPONSETOKEN"))
                            {
                                // 改ざん検知によりTOP返し
                                observer.OnError(new ApiRedirectTopException(String.Join(Environment.NewLine, 
                                    new[] {"応答データの改ざんが検出されました。", "TOPまで戻って再度操作お願いします。"})));
                                yield break;
                            }

                            // The expected token is rebuilt from the device GUID, the request URL
                            // normalized through Uri.AbsoluteUri, and the deserialized DTO, so the
                            // server must compute it over the same three inputs.
                            var token = AuthLogic.CreateResponseToken(
                                GlobalObject.Instance.DeviceGuid,
                                new Uri(www.url).AbsoluteUri,     // encode url
                                apiResultDto);

                            // Compared as an exact, case-sensitive string; any difference is
                            // treated as tampering.
                            if (token != www.responseHeaders["X-RESPONSETOKEN"])
                            {
                                // 改ざん検知によりTOP返し
                                observer.OnError(new ApiRedirectTopException(String.Join(Environment.NewLine,
                                    new[] { "応答データの改ざんが検出されました。", "TOPまで戻って再度操作お願いします。" })));
                                yield break;
                            }

                            if (cancel.IsCancellationRequested)
                            {
                                yield break;
                            }

                            // Emits the verified result exactly once and completes.
                            observer.OnNext(apiResult);
                            observer.OnCompleted();
                        }
                        else
                        {
                            if (cancel.IsCancellationRequested)
                            {
                                yield break;
                            }

                            // Results that do not implement IApiResultDto are emitted without any
                            // token check.
                            observer.OnNext(apiResult);
                            observer.OnCompleted();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Deserialization, token creation or URI parsing failures end the stream with
                // OnError.
                observer.OnError(ex);
            }
        }
    }

    static IEnumerator FetchText(WWW www, IObserver<string> observer, IProgress<float> reportProgress, CancellationToken cancel)
    {
        using (www)
        {
            if (reportProgress != null)
            {
                while (!www.isDone && !cancel.IsCancellationRequested)
                {
                    try
                    {
                        reportProgress.Report(www.progress);
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                        yield break;
                    }

                    yield return null;
                }
            }
            else
            {
                // Yielding the WWW suspends the coroutine until the download finishes, so
                // cancellation is not seen while waiting on this path.
                if (!www.isDone)
                    yield return www;
            }

            // A cancelled subscription ends without notifying the observer.
            if (cancel.IsCancellationRequested)
            {
                if (!www.isDone) yield return www; // return www for dispose error; // 警告を回避するためここを通るようにしている。

                yield break;
            }

            // A final report after completion makes sure the reporter sees the completed progress
            // value, which the per-frame loop can miss.
            if (reportProgress != null)
            {
                try
                {
                    reportProgress.Report(www.progress);
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }
            }

            // A transport error is reported as WWWErrorException and no text is emitted.
            if (!string.IsNullOrEmpty(www.error))
            {
                observer.OnError(new WWWErrorException(www));
            }
            else
            {
                // Emits the decoded body text once, then completes.
                observer.OnNext(www.text);
                observer.OnCompleted();
            }
        }
    }

    static IEnumerator FetchBytes(WWW www, IObserver<byte[]> observer, IProgress<float> reportProgress, CancellationToken cancel)
    {
        using (www)
        {
            if (reportProgress != null)
            {
                while (!www.isDone && !cancel.IsCancellationRequested)
                {
                    try
                    {
                        reportProgress.Report(www.progress);
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                        yield break;
                    }

                    yield return null;
                }
            }
            else
            {
                if (!www.isDone)
                    yield return www;
            }

            if (cancel.IsCancellationRequested)
            {
                // The WWW is yielded only if still running; an already finished request goes
                // straight to the silent exit.
                if (!www.isDone) yield return www; // return www for dispose error; // 警告を回避するためここを通るようにしている。

                yield break;
            }

            if (reportProgress != null)
            {
                try
                {
                    reportProgress.Report(www.progress);
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                observer.OnError(new WWWErrorException(www));
            }
            else
            {
                // The raw bytes are emitted as received; GetNotGamingApiAsync inflates them
                // afterwards.
                observer.OnNext(www.bytes);
                observer.OnCompleted();
            }
        }
    }

    /// <summary>
    /// プラットフォームをClient側表現に変換する。
    /// </summary>
    /// <param name="platform">変換元プラットフォーム。</param>
    /// <returns>変換後プラットフォーム。</returns>
    static string GetClientPlatform(RuntimePlatform platform)
    {
        // Maps the platform to a numeric string: Android gives "2", iPhone gives "1", and anything
        // else, including the editor, gives "0".
        switch (platform)
        {
            case RuntimePlatform.Android:
                return 2.ToString();
            case RuntimePlatform.IPhonePlayer:
                return 1.ToString();
            default:
                return 0.ToString();
        }
    }
}

/// <summary>
/// API通信時の、既定の例外。
/// </summary>
public class ApiHandledErrorException : Exception
{
    /// <summary>
    /// Raised for server errors without a dedicated exception, including code None; unknown codes
    /// also append エラーコード[n] to the message.
    /// </summary>
    public ApiHandledErrorException(String message)
        : base(message)
    {

    }
}

/// <summary>
/// トップ画面まで戻して下さい。
/// </summary>
public class ApiRedirectTopException : Exception
{
    /// <summary>
    /// Raised for the RedirectTop code, for a missing or mismatched X-RESPONSETOKEN, and when
    /// GlobalObject.Instance is null on a successful typed response.
    /// </summary>
    public ApiRedirectTopException(String message)
        : base(message)
    {

    }
}

/// <summary>
/// メンテナンス中。
/// </summary>
public class ApiMaintenanceException : Exception
{
    /// <summary>
    /// Raised when the server reports the Maintenance code; the message is the server's text.
    /// </summary>
    public ApiMaintenanceException(String message)
        : base(message)
    {

    }
}

/// <summary>
/// 強制更新中。
/// </summary>
public class ApiForcedUpdateException : Exception
{
    /// <summary>
    /// Raised for VersionUpdate only after ApiUtil.ForcedUpdateUrl has been set from
    /// X-FORCEDUPDATEURL.
    /// </summary>
    public ApiForcedUpdateException(String message)
        : base(message)
    {
        
    }
}

/// <summary>
/// ユーザデータ移行済み。
/// </summary>
public class ApiUserDataTransferredException : Exception
{
    /// <summary>
    /// Raised when the server reports the UserDataTransferred code.
    /// </summary>
    public ApiUserDataTransferredException(String message)
        : base(message)
    {

    }
}

/// <summary>
/// サーバリサイクリング中。
/// </summary>
public class ServerRecyclingException : Exception
{
    /// <summary>
    /// Raised when the server reports the ServerRecycling code.
    /// </summary>
    public ServerRecyclingException(string message)
        : base(message)
    {
    }
}
