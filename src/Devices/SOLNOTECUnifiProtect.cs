/*
 * Connects to a Protect gateway in one of two modes and keeps lists of its viewers, live views and
 * cameras. The API-key Link talks to the integration endpoint and loads viewers, live views and
 * then cameras. The login Link signs in with a user name and password, keeps the CSRF token and
 * cookies, and supports only camera listing and privacy mode. After either Link succeeds, a poller
 * calls getProtectCameras every pollSeconds. The camera list is guarded by camerasLock, and
 * loginLock serialises login-mode traffic so that a re-login cannot interleave with a request.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.Support;
using Crestron.SimplSharp;                        // For Basic SIMPL# Classes
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace SOLNOTEC.Devices
{
	public class SOLNOTECUnifiProtect : SOLNOTECBaseActions
	{
		/// <summary>
		/// Replaced as a whole by getProtectViewers rather than merged; no lock guards it.
		/// </summary>
		private List<SOLNOTECUnifiViewer> viewerList = new List<SOLNOTECUnifiViewer>();

		public List<SOLNOTECUnifiViewer> Viewers => viewerList;

		private void setViewers( List<SOLNOTECUnifiViewer> viewers )
		{
			viewerList = viewers;
		}

		private List<SOLNOTECUnifiLiveView> liveViewList = new List<SOLNOTECUnifiLiveView>();

		public List<SOLNOTECUnifiLiveView> LiveViews => liveViewList;

		private void setLiveViews( List<SOLNOTECUnifiLiveView> liveViews )
		{
			liveViewList = liveViews;
		}

		private List<UnifiProtectCamera> cameraList = new List<UnifiProtectCamera>();

		public List<UnifiProtectCamera> Cameras => cameraList;

		private void setCameras( List<UnifiProtectCamera> cameras )
		{
			cameraList = cameras;
		}

		/// <summary>
		/// Created anew by each Link call and null before the first one, so request methods called
		/// earlier fail inside their try blocks and are reported through onException.
		/// </summary>
		private SOLNOTECHttp http;

		// The current live view pick index.
		private int viewIndex = 0;

		// The runtime polling control
		private SOLNOTECPolling polling;

		/// <summary>
		/// Used both as the starting poll interval and as the poller's backoff ceiling.
		/// </summary>
		public const int pollSeconds = 60;

		public SOLNOTECUnifiProtect()
		{
		}

		public override string ToString()
		{
			return $"{Address},Viewers:{Viewers.Count},LiveViews:{LiveViews.Count},Cameras:{Cameras.Count}";
		}

		public override void Dispose()
		{
			onConsole?.Invoke("SOLNOTECUnifiProtect::Dispose");
			// Polling is released before the http client it drives, and then the base class
			// cleanup runs.
			polling?.Dispose(); polling = null;
			http?.Dispose(); http = null;
			base.Dispose();
		}

		public Action onInvalidUri = null;
		/// <summary>
		/// Pushes the console callback to every object that already exists; objects created later
		/// copy onConsole when they are built.
		/// </summary>
		public void setConsole(Action<string> console)
		{
			onConsole = console;
			if (http != null)
			{
				http.onConsole = console;
			}
			lock (camerasLock)
			{
				// Taken under camerasLock because polling may be adding cameras to the same list
				// at that moment.
				foreach (UnifiProtectCamera camera in Cameras)
				{
					camera.onConsole = console;
				}
			}
			if (polling != null)
			{
				polling.onConsole = console;
			}
			onConsole?.Invoke($"{this}::setConsole");
		}

		private string gatewayApiKey = string.Empty;

		/// <summary>
		/// Guards membership of the camera list; onAdd and onUpdate are always invoked after the
		/// lock is released.
		/// </summary>
		private readonly object camerasLock = new object();

		/// <summary>
		/// Attempt to link to the protect gateway with an api key.
		/// Returns true if succeeded, false if failed
		/// Event methods will be called for error details.
		/// </summary>
		public bool Link(string gatewayIp, string apiKey)
		{
			onConsole?.Invoke("SOLNOTECUnifiProtect::Link:" + gatewayIp + $",api-key:{(string.IsNullOrEmpty(apiKey) ? "none" : "set")}");
			try
			{
				// Null becomes empty, and an empty address fails the link check below.
				Address = (gatewayIp ?? string.Empty).Trim();
				gatewayApiKey = (apiKey ?? string.Empty).Trim();
				// Leaving login mode first lets isApiKeyMode pass for the loads that follow.
				setLogin(false);
				http?.Dispose();
				http = new SOLNOTECHttp(false, true);
				http.onConsole = onConsole;
				http.onException = onException;
				http.onInvalidConnection = onHttpInvalidConnection;
				http.onInvalidUri = onHttpInvalidUri;
				if (Address == string.Empty || !http.Link($@"https://{Address}/proxy/protect/integration", 0, @"v1"))
				{
					onInvalidUri?.Invoke();
					return false;
				}
				// The key is sent as a default header on every later request.
				http.AddDefaultHeader(@"X-API-KEY", gatewayApiKey);

				// Any failed load stops the link before polling starts; lists that were already
				// loaded keep their new contents.
				if (!getProtectViewers()) { return false; }
				if (!getProtectLiveViews()) { return false; }
				if (!getProtectCameras()) { return false; }
				startPolling();
				return true;
			}
			catch (Exception ex)
			{
				onException?.Invoke("SOLNOTECUnifiProtect::Link", ex);
			}
			return false;
		}

		private HttpStatusCode checkResponse(string caller)
		{
			// A missing client or response counts as BadGateway, so it is reported as a lost
			// connection.
			var code = http?.Response?.StatusCode ?? HttpStatusCode.BadGateway;
			onConsole?.Invoke($"SOLNOTECUnifiProtect::checkResponse:{caller}:{(int)code}");
			switch (code)
			{
			case HttpStatusCode.NotFound: onInvalidIP?.Invoke(); break;
			case HttpStatusCode.Unauthorized: onInvalidToken?.Invoke(); break;
			case HttpStatusCode.RequestTimeout: case HttpStatusCode.BadGateway: onInvalidConnection?.Invoke(); break;

			case HttpStatusCode.OK: break;
			// Any other status, for example 500, reaches onError as "(err=500)"; the code is still
			// returned to the caller.
			default: onError?.Invoke($"SOLNOTECUnifiProtect::checkResponse({caller})(err={(int)code})"); break;
			}
			return code;
		}

		/// <summary>
		/// A null body with a 200 status is treated as the wrong gateway and raises onInvalidIP.
		/// </summary>
		private bool isNoResponse(object response, string caller)
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::isNoResponse({caller}):(no response:{response == null}");
			if (response != null) { return false; }
			onInvalidIP?.Invoke();
			return true;
		}

		private void startPolling()
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::startPolling:poll={pollSeconds}");
			// Replacing any earlier poller keeps a repeated Link from stacking timers.
			polling?.Dispose();
			polling = new SOLNOTECPolling();
			polling.onConsole = onConsole;
			polling.onException = onException;
			polling.backoffMaximum = pollSeconds;
			polling.onTimedout = onPoll;
			polling.Start(pollSeconds);
		}

		private void onPoll()
		{
			onConsole?.Invoke("SOLNOTECUnifiProtect::onPoll");
			if (getProtectCameras())
			{
				polling?.Succeeded();
				return;
			}
			// On failure, cameras still flagged available are marked unavailable and each is
			// reported once. Cameras that are already unavailable are not reported again on later
			// failures.
			polling?.Failed();
	
			List<UnifiProtectCamera> stillAvailable = null;
			lock (camerasLock)
			{
				// The snapshot is taken under the lock so that onUpdate runs outside it.
				stillAvailable = Cameras.Where(_ => _.isAvailable).ToList();
			}
			foreach (UnifiProtectCamera camera in stillAvailable)
			{
				camera.isAvailable = false;
				onUpdate?.Invoke(camera);
			}
		}

		public bool getProtectViewers()
		{
			onConsole?.Invoke("SOLNOTECUnifiProtect::getProtectViewers++");
			// Login mode has no viewers call, so this returns false after onError.
			if (!isApiKeyMode(@"getProtectViewers")) { return false; }

			try
			{
				var viewers = http.getJSON<List<ProtectViewer>>(@"protect/viewers", 3);
				if (checkResponse(@"getProtectViewers") != HttpStatusCode.OK || isNoResponse(viewers, @"getProtectViewers")) { return false; }

				// A null liveView becomes empty and a null streamLimit becomes 0.
				setViewers(viewers.Select(_=>new SOLNOTECUnifiViewer {
					id=_.id, name=_.name, modelKey=_.modelKey, state=_.state, 
					liveView = _.liveView ?? string.Empty, streamLimit=_.streamLimit??0,
				}).ToList());
				onConsole?.Invoke($"SOLNOTECUnifiProtect::getProtectViewers--:{Viewers.Count}");
				return true;
			}
			catch (Exception ex)
			{
				onException?.Invoke("SOLNOTECUnifiProtect::getProtectViewers++", ex);
			}
			return false;
		}

		public bool getProtectLiveViews()
		{
			onConsole?.Invoke("SOLNOTECUnifiProtect::getProtectLiveViews++");
			if (!isApiKeyMode(@"getProtectLiveViews")) { return false; }

			try
			{
				var liveViews = http.getJSON<List<ProtectViewerLiveView>>(@"protect/liveviews", 3);
				if (checkResponse(@"getProtectLiveViews") != HttpStatusCode.OK || isNoResponse(liveViews, @"getProtectLiveViews")) { return false; }

				// Only single-slot live views are kept, with cameraId taken from that slot's first
				// camera, and the list is sorted by name; a four-slot view is dropped. If a kept
				// slot lists no cameras, First throws, the catch reports it and the old list
				// stays.
				setLiveViews(liveViews.Where(_=>_.slots.Count==1).Select(_=>new SOLNOTECUnifiLiveView { id=_.id, name=_.name, cameraId=_.slots.First().cameras.First() }).OrderBy(_=>_.name).ToList());
				foreach (SOLNOTECUnifiLiveView liveView in LiveViews)
				{
				    onConsole?.Invoke($"SOLNOTECUnifiProtect::getProtectLiveViews++:liveView={liveView}");
                }

                return true;
			}
			catch (Exception ex)
			{
				onException?.Invoke("SOLNOTECUnifiProtect::getProtectLiveViews++", ex);
			}
			return false;
		}

		/// <summary>
		/// Pick a given live view index.
		/// </summary>
		public SOLNOTECUnifiLiveView pickView( int index )
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::pickView:{index}");
			if (LiveViews.Count == 0) { return null; }
			// An out-of-range index falls back to 0; with 3 views, index 5 picks view 0.
			if (index < 0 || index >= LiveViews.Count) { index = 0; }
			viewIndex = index;
			return LiveViews[viewIndex];
		}

		public SOLNOTECUnifiLiveView pickNextView()
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::pickNextView:{viewIndex}");
			if (LiveViews.Count == 0) { return null; }
			// The index wraps forward; with 3 views, index 2 becomes 0. A stale index left from a
			// longer list also becomes 0.
			viewIndex = viewIndex >= LiveViews.Count-1 ? 0 : viewIndex + 1;
			return LiveViews[viewIndex];
		}

		public SOLNOTECUnifiLiveView pickPreviousView()
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::pickPreviousView:{viewIndex}");
			if (LiveViews.Count == 0) { return null; }
			// The index wraps backward; with 3 views, index 0 becomes 2, and a stale index of 3 or
			// more also becomes 2.
			viewIndex = viewIndex <= 0 || viewIndex >= LiveViews.Count ? LiveViews.Count - 1 : viewIndex - 1;
			return LiveViews[viewIndex];
		}

		public bool setProtectLiveView(SOLNOTECUnifiViewer viewer, SOLNOTECUnifiLiveView view)
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::setProtectLiveView:{viewer?.name}->{view?.name}");
			if (viewer == null || view == null || !isApiKeyMode(@"setProtectLiveView")) { return false; }

			try
			{
				// Sends the viewer's name with the new live view id; the response body is ignored.
				http.patchJSON<ProtectsetViewerResponse>(@"protect/viewers/" + viewer.id,
					new ProtectsetViewerView { name = viewer.name, liveview = view.id }, 3);
				if (checkResponse(@"setProtectLiveView") != HttpStatusCode.OK) { return false; }

				// The local copy changes only after the gateway answers OK.
				viewer.liveView = view.id;
				return true;
			}
			catch (Exception ex)
			{
				onException?.Invoke("SOLNOTECUnifiProtect::setProtectLiveView", ex);
			}
			return false;
		}

		public bool getProtectCameras()
		{
			onConsole?.Invoke("SOLNOTECUnifiProtect::getProtectCameras++");
			// In login mode the camera refresh goes through the session-based request path.
			if (isLogin) { return getLoginCameras(); }

			try
			{
				// Cameras absent from this response stay in the list and are never removed here.
				var cameras = http.getJSON<List<ProtectCamera>>(@"protect/cameras", 3);
				if (checkResponse(@"getProtectCameras") != HttpStatusCode.OK || isNoResponse(cameras, @"getProtectCameras")) { return false; }

				foreach (ProtectCamera protectCamera in cameras)
				{
					UnifiProtectCamera camera = null;
					bool isAdded = false;
					lock (camerasLock)
					{
						// The lookup and the insert share one lock, so a poll and a Link running
						// together cannot both add the same id.
						camera = Cameras.Find(_ => _.ID == protectCamera.id);
						if (camera == null)
						{
							camera = new UnifiProtectCamera(this, protectCamera);
							camera.onConsole = onConsole;
							camera.onException = onException;
							Cameras.Add(camera);
							isAdded = true;
						}
					}
					if (isAdded) { onAdd?.Invoke(camera); }
					else if (camera.SetCamera(protectCamera)) { onUpdate?.Invoke(camera); }
				}
				onConsole?.Invoke($"SOLNOTECUnifiProtect::getProtectCameras--:{Cameras.Count} cameras");
				return true;
			}
			catch (Exception ex)
			{
				onException?.Invoke("SOLNOTECUnifiProtect::getProtectCameras++", ex);
			}
			return false;
		}

		/// <summary>
		/// Set the privacy mode of a camera.
		/// </summary>
		public bool setPrivacyMode(UnifiProtectCamera camera, bool state)
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::setPrivacyMode:{camera?.Name}->{state}");
			if (camera == null) { return false; }
			// In login mode privacy is set by editing privacy zones and the mic volume.
			if (isLogin) { return setLoginPrivacyMode(camera, state); }

			try
			{
				http.patchJSON<ProtectCamera>(
					@"protect/cameras/" + camera.ID,
					new protectCameraPrivacy(state, 1), 3);
				if (checkResponse(@"setPrivacyMode") != HttpStatusCode.OK) { return false; }

				// The local state follows the requested value, not the returned body.
				camera.setOn(state);
				onUpdate?.Invoke(camera);
				return true;
			}
			catch (Exception ex)
			{
				onException?.Invoke("SOLNOTECUnifiProtect::setPrivacyMode", ex);
			}
			return false;
		}

		public bool triggerAlarm(string id)
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::triggerAlarm:{id}");
			if (string.IsNullOrEmpty(id) || !isApiKeyMode(@"triggerAlarm")) { return false; }

			try
			{
				http.postNoResponse(@"protect/alarms/" + id.Trim(), 1);
				var code = http?.Response?.StatusCode ?? HttpStatusCode.BadGateway;
				// Any 2xx status, for example 204, counts as success. checkResponse runs only on
				// failure, because it would send a non-OK 2xx to onError.
				if ((int)code >= 200 && (int)code < 300) { return true; }
				checkResponse(@"triggerAlarm");
				return false;
			}
			catch (Exception ex)
			{
				onException?.Invoke("SOLNOTECUnifiProtect::triggerAlarm", ex);
			}
			return false;
		}

		/// <summary>
		/// When true, it is indicating the login path is being used.
		/// </summary>
		public bool isLogin => loginMode;

		/// <summary>
		/// Set only by the two Link overloads.
		/// </summary>
		private bool loginMode;

		private void setLogin(bool state)
		{
			loginMode = state;
		}

		private string loginUser = string.Empty;
		private string loginPassword = string.Empty;

		/// <summary>
		/// login and loginRequest hold it while using http.Response, so a status code belongs to
		/// its own request.
		/// </summary>
		private readonly object loginLock = new object(); // serial the web login/interaction.

		/// <summary>
		/// Attempt to link to the protect gateway with a user login.
		/// Returns true if succeeded, false if failed
		/// Event methods will be called for error details.
		/// </summary>
		public bool Link(string gatewayIp, string apiKey, string username, string password)
		{
			onConsole?.Invoke("SOLNOTECUnifiProtect::Link:" + gatewayIp + $",with:{username}");
			try
			{
				// The password is kept untrimmed; an empty user name falls back to the API-key
				// Link.
				loginUser = (username ?? string.Empty).Trim();
				loginPassword = password ?? string.Empty;
				if (loginUser == string.Empty) { return Link(gatewayIp, apiKey); }

				Address = (gatewayIp ?? string.Empty).Trim();
				gatewayApiKey = (apiKey ?? string.Empty).Trim();
				setLogin(true);
				http?.Dispose();
				http = new SOLNOTECHttp(true, true);
				http.onConsole = onConsole;
				http.onException = onException;
				http.onInvalidConnection = onLoginInvalidConnection;
				http.onInvalidUri = onLoginInvalidUri;
				// Viewers and live views are not loaded in this mode, so those lists keep whatever
				// an earlier link left in them.
				if (Address == string.Empty || !http.Link($@"https://{Address}/api/users/login", 0, @"v1"))
				{
					onInvalidUri?.Invoke();
					return false;
				}

				// Signs in first, because the camera request needs the token and cookies that
				// login stores.
				if (!login()) { return false; }
				if (!getProtectCameras()) { return false; }
				startPolling();
				return true;
			}
			catch (Exception ex)
			{
				onException?.Invoke("SOLNOTECUnifiProtect::Link", ex);
			}
			return false;
		}

		private bool isApiKeyMode(string caller)
		{
			// Returns true only outside login mode; otherwise it reports the caller as not
			// implemented.
			onConsole?.Invoke($"SOLNOTECUnifiProtect::isApiKeyMode({caller}):{isLogin}");
			if (!isLogin) { return true; }
			onError?.Invoke($"SOLNOTECUnifiProtect::{caller} not implemented.");
			return false;
		}

		private bool login()
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::login:login={loginUser}");
			lock (loginLock)
			{
				// Dropping old cookies and blanking the token keeps a stale session from going out
				// with the login post.
				http.ClearCookies();
				http.AddDefaultHeader(@"X-CSRF-Token", string.Empty);

				JObject credentials = new JObject();
				credentials.Add(@"username", loginUser);
				credentials.Add(@"password", loginPassword);
				credentials.Add(@"rememberMe", true);
				var body = credentials.ToString(Formatting.None);

				var data = http.postString(@"login", body, null, @"v1");
				var code = getStatusCode();
				// A 200 whose body is not JSON, such as an HTML page, is treated as 404: no
				// Protect there.
				if (code == (int)HttpStatusCode.OK && parseJson(data) == null) { code = (int)HttpStatusCode.NotFound; }
				switch (code)
				{
				// Code 0 means no response was received.
				case 0: case (int)HttpStatusCode.RequestTimeout: case (int)HttpStatusCode.BadGateway: onError?.Invoke($"SOLNOTECUnifiProtect::login:login={Address}"); onInvalidConnection?.Invoke(); return false;

				case (int)HttpStatusCode.NotFound: onError?.Invoke($"SOLNOTECUnifiProtect::{Address}-no protect"); onInvalidIP?.Invoke(); return false;

				case (int)HttpStatusCode.TooManyRequests: onError?.Invoke("SOLNOTECUnifiProtect::login:login=ratelimit"); onInvalidLogin?.Invoke(); return false;
				case (int)HttpStatusCode.Unauthorized: case (int)HttpStatusCode.Forbidden: onError?.Invoke("SOLNOTECUnifiProtect::login:login=unauthorized"); onInvalidLogin?.Invoke(); return false;
				case 499: onError?.Invoke("SOLNOTECUnifiProtect::login:login=mfarequired"); onInvalidLogin?.Invoke(); return false;

				// Any other code of 400 or more, for example 400, fails with onError only. Codes
				// below 400 other than those above, such as 204, fall through as success.
				default: if (code >= (int)HttpStatusCode.BadRequest) { onError?.Invoke($"SOLNOTECUnifiProtect::login:login=({code})"); return false; } break;
				}

				// The token comes from the login response's header, or is empty if the header is
				// absent.
				string csrfToken = getHeader(@"X-CSRF-Token");
				http.AddDefaultHeader(@"X-CSRF-Token", csrfToken);
				storeCookies();
				onConsole?.Invoke($"SOLNOTECUnifiProtect::login:login=allok,+csrfToken={csrfToken.Length}");
			}
			return true;
		}

		private void storeCookies()
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::storeCookies");
			IEnumerable<string> values = null;
			var headers = http?.Response;
			// Without a response or a Set-Cookie header, the cookies already added stay as they
			// are.
			if (headers == null || !headers.Headers.TryGetValues(@"Set-Cookie", out values)) { return; }

			foreach (string item in values)
			{
				var kv = SOLNOTECHttp.SplitCookie(item);
				// Pairs with an empty name or value are skipped.
				if (!string.IsNullOrEmpty(kv.Key) && !string.IsNullOrEmpty(kv.Value)) { http.AddCookie(kv.Key, kv.Value); }
			}
		}

		private int getStatusCode()
		{
			var rsp = http?.Response;
			// 0 stands for no response; login and loginRequest treat it as a lost connection.
			return rsp == null ? 0 : (int)rsp.StatusCode;
		}

		private string getHeader(string name)
		{
			IEnumerable<string> values = null;
			var headers = http?.Response;
			if (headers == null || !headers.Headers.TryGetValues(name, out values)) { return string.Empty; }
			return values.FirstOrDefault() ?? string.Empty;
		}

		private JToken parseJson(string body)
		{
			string data = (body ?? string.Empty).TrimStart();
			// Only bodies starting with { or [ after leading whitespace are parsed; anything else
			// yields null without throwing.
			if (!data.StartsWith(@"{") && !data.StartsWith(@"[")) { return null; }

			try
			{
				return JToken.Parse(data);
			}
			catch (Exception ex)
			{
				// Parse errors are logged with the body length only, and null is returned.
				onConsole?.Invoke($"SOLNOTECUnifiProtect::parseJson:err={ex.Message},data={data.Length}");
			}
			return null;
		}

		/// <summary>
		/// A GET of path, or a PATCH of it with changes as the body; relogin allows a single
		/// re-login and retry after a 401.
		/// </summary>
		private JToken loginRequest(string path, JObject changes, bool relogin)
		{
			// Runs the request under loginLock and reads the status before releasing it. A 401
			// with relogin set triggers one login and one retry.
			onConsole?.Invoke($"SOLNOTECUnifiProtect::loginRequest({(changes == null ? "GET" : "PATCH")},{path},{relogin})");
			JToken result = null;
			int code = 0;
			lock (loginLock)
			{
				// A GET body is parsed as text; a PATCH is deserialised straight to a JObject.
				if (changes == null) { result = parseJson(http.getString(path, 1)); }
				else { result = http.patchJSON<JObject>(path, changes, 1); }

				code = getStatusCode();
			}
			if (code == (int)HttpStatusCode.Unauthorized && relogin)
			{
				onConsole?.Invoke("SOLNOTECUnifiProtect::loginRequest:rexc");
				// A failed re-login has already raised its own callbacks, so this just returns
				// null.
				if (!login()) { return null; }
				// Retries with relogin false so a second 401 cannot loop.
				return loginRequest(path, changes, false);
			}
			switch (code)
			{
			case 0: case (int)HttpStatusCode.RequestTimeout: case (int)HttpStatusCode.BadGateway: onInvalidConnection?.Invoke(); return null;
			}

			// Any other failure, such as 403 or a 200 with a non-JSON body, raises onError and
			// returns null.
			if (code != (int)HttpStatusCode.OK || result == null)
			{
				onError?.Invoke($"SOLNOTECUnifiProtect::{(changes == null ? "get" : "set")}({path}) error,code={code}");
				return null;
			}
			return result;
		}

		private bool getLoginCameras()
		{
			onConsole?.Invoke("SOLNOTECUnifiProtect::getLoginCameras++");
			// A response that is valid JSON but not an array fails here without any error
			// callback.
			var data = loginRequest("camera", null, true) as JArray;
			if (data == null) { return false; }

			foreach (JObject cameraJson in data.OfType<JObject>())
			{
				string id = cameraJson.Value<string>(@"id") ?? string.Empty;
				// Non-object entries and entries without an id are skipped.
				if (id == string.Empty) { continue; }

				UnifiProtectCamera camera = null;
				bool isAdded = false;
				lock (camerasLock)
				{
					camera = Cameras.Find(_ => _.ID == id);
					if (camera == null)
					{
						camera = new UnifiProtectCamera(this, cameraJson);
						camera.onConsole = onConsole;
						camera.onException = onException;
						Cameras.Add(camera);
						isAdded = true;
					}
				}
				if (isAdded) { onAdd?.Invoke(camera); }
				else if (camera.SetCamera(cameraJson)) { onUpdate?.Invoke(camera); }
			}
			onConsole?.Invoke($"SOLNOTECUnifiProtect::getProtectCameras--:{Cameras.Count} cameras");
			return true;
		}

		private bool setLoginPrivacyMode(UnifiProtectCamera camera, bool state)
		{
			onConsole?.Invoke($"SOLNOTECUnifiProtect::setLoginPrivacyMode:{camera.Name}->{state}");
			// Reads the camera's current state so the PATCH can carry its full zone list.
			var cameraJson = loginRequest("camera/" + camera.ID, null, true) as JObject;
			if (cameraJson == null) { return false; }

			var zones = cameraJson["privacyZones"] as JArray;
			// Edits a deep copy, so the fetched object is left unchanged.
			zones = zones == null ? new JArray() : (JArray)zones.DeepClone();
			var privacyZone = zones.OfType<JObject>().FirstOrDefault(_ => _["name"].Value<string>() == "Privacy");
			// A camera without micVolume is treated as volume 100.
			int micVolume = cameraJson["micVolume"] == null ? 100 : cameraJson.Value<int>("micVolume");
			if (state)
			{
				// The volume is saved only when above 0, so turning privacy on twice keeps the
				// earlier volume rather than 0.
				if (micVolume > 0) { camera._volume = micVolume; }
				if (privacyZone == null)
				{
					// New zone id is the largest numeric id plus one; ids 0 and 3 give 4, and no
					// zones give -1+1=0. The zone's points are the four corners of the unit
					// square.
					int zoneid = zones.OfType<JObject>().Where(_ => _["id"] is JValue).Select(_ => _.Value<int>("id")).DefaultIfEmpty(-1).Max() + 1;
					zones.Add(new JObject
					{
						{ "id", zoneid },
						{ "name", "Privacy" },
						{ "color", "#000000"},
						{ "points", new JArray(new object[]{ new JArray(new object[]{0,0}), new JArray(new object[]{1,0}), new JArray(new object[]{1,1}), new JArray(new object[]{0,1}) })}
					});
				}
			}
			else if (privacyZone != null) { zones.Remove(privacyZone); }
			// Privacy on mutes the microphone; off restores the volume saved in _volume.
			var changes = new JObject { { "privacyZones", zones }, { "micVolume", state ? 0 : camera._volume } };
			// Writes zones and mic volume in one PATCH; the reply carries the updated camera.
			cameraJson = loginRequest("camera/" + camera.ID, changes, true) as JObject;
			if (cameraJson == null) { return false; }
			camera.SetCamera(cameraJson);
			onUpdate?.Invoke(camera);
			// Success is judged from the camera state the gateway returned, not from the request.
			return camera.isOn == state;
		}

		/// <summary>
		/// All four handlers forward to onInvalidConnection, so an invalid URI from the http layer
		/// is reported the same way as a lost connection. Link raises onInvalidUri only from its
		/// own address check.
		/// </summary>
		private void onHttpInvalidConnection()
		{
			onInvalidConnection?.Invoke();
		}

		private void onHttpInvalidUri()
		{
			onInvalidConnection?.Invoke();
		}

		private void onLoginInvalidConnection()
		{
			onInvalidConnection?.Invoke();
		}

		private void onLoginInvalidUri()
		{
			onInvalidConnection?.Invoke();
		}
	}

}
