/*
 * Sends API requests and keeps a shared memory cache in step with the responses. CallApi copies
 * the request and wraps the caller's callbacks. It then sends paths listed in _onlineProtocol to
 * the server through ApiServerConnector, and all other paths to the connector's offline handler.
 * Each response is first saved offline by path; its data and its "update" and "del" lists are then
 * applied to the cache, and only after that is the caller's callback run. CommandHandler turns a
 * command table with a type and args into an action, such as quitting, opening a URL or showing a
 * popup, and runs it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Common;
using Telreto.FxR.GUI;
using UnityEngine;
using Telreto.FxR;
using Telreto.HttpUtil;

namespace Telreto.FxR.Api
{
    /// <summary>
    /// Serializable, so the id and token set on the ApiManager are shown and stored by Unity's
    /// inspector.
    /// </summary>
    [Serializable]
    public class AuthData
    {
        public string Id;
        public string Token;
    }

    public class ApiManager : MonoBehaviour
    {
        public const int COUDE_NOT_CONNECT_TO_HOST = -1;

        public const int SUCCESS = 0; // 성공
        public const int SYSTEM_ERROR = 1; // 시스템 에러
		public const int NOT_ENOUGH_PAYMENT = 206; // 재화 이상
		public const int INVENTORY_MAX = 212; //인벤토리 초과
		public const int INVALID_VALUE = 218; //잘못된 값
		public const int USEABLE_ITEM_MAX = 220;

		public const int FIND_NOT_FOUND_USER_DATA = 101;//해당 uid 사용자 없음
		public const int FIND_NOT_FOUND_POST = 102;//게시글 없음
		public const int COUPON_NOT_FOUND_COUPON_CODE = 103;//쿠폰 시리얼 없음
		public const int WRONG_WORD_USING = 104;//쿠폰 시리얼 올바른 않은 경우
		public const int COUPON_ALREADY_USING_COUPON = 105;//이미 사용한 쿠폰
		public const int COUPON_TIME_OVER_COUPON = 106;//쿠폰 기간 지남
		public const int COUPON_USING_COUNT_OVER = 107;//한번 더 사용하는 경우
		public const int COUPON_USING_ONLY_OWNER = 108;//정해진 유져 이외에는 쿠폰 못쓰는 경우
		public const int COUPON_NOT_USING_TIME = 109;//쿠폰 사용시간이 아닌경우
        
        public const int ALREADY_TAKE_BACKUP_DATA = 110;//이미 백업 완료한 경우
        public const int FIND_NOT_FOUND_FRIEND_DATA = 112;

        public const int SAVE_DATA_OUT_FAILED = 300; //데이터 저장에 실패한 경우

        /// <summary>
        /// 메세지 주지 않을 경우 예외 코드
        /// </summary>
        public const int NOT_MESSAGE = 999;

        [SerializeField]
        private ApiServerConnector _serverConnector;

        [SerializeField]
        private AuthData _authData = new AuthData();

        [SerializeField]
        private MemoryKeyValueCache _cache;

        [SerializeField]
        private CommandHandler _commandHandler;

        [SerializeField]
        private string _defaultServerUrl = "http://gameserver.example";

		/// <summary>
		/// Exact API paths that go to the real server; a path missing from this list is answered
		/// offline.
		/// </summary>
		[SerializeField]
		private List<string> _onlineProtocol = new List<string>();

        /// <summary>
        /// After the first search in Instance, whether it found the object or not, no further
        /// search is made; a failed search leaves Instance null.
        /// </summary>
        private static bool didFindBefore;
        private static ApiManager instance;
        protected static string lookupName = "ApiManager";

        public static ApiManager Instance
        {
            get
            {
                if (instance == null && !didFindBefore)
                {
                    // GameObject.Find returns null when no object has this name, and the
                    // instance then stays null.
                    var found = GameObject.Find(lookupName);
                    instance = found != null ? found.GetComponent<ApiManager>() : null;

                    if (instance == null)
                    {
                        Debug.Log("Couldn't find GameObject: " + lookupName);
                    }
                    didFindBefore = true;
                    return instance;
                }
                return instance;
            }
        }

        public string DefaultServerUrl
        {
            get
            {
                return _defaultServerUrl;
            }
            set
            {
                _defaultServerUrl = value;
            }
        }

        public ApiServerConnector ServerConnector
        {
            get
            {
                return _serverConnector;
            }
        }

        public MemoryKeyValueCache Cache
        {
            get
            {
                return _cache;
            }
        }

        public AuthData AuthData
        {
            get
            {
                return _authData;
            }
        }

        /// <summary>
        /// Call api to server.
        /// </summary>
        /// <param name="apiPath">Path for api.</param>
        /// <param name="request">Request data.</param>
        /// <param name="onResponse">Response event.</param>
        /// <param name="onFailed">Failed event.</param>
        public void CallApi(string apiPath, Hashtable request, OnResponse onResponse = null, OnFailed onFailed = null)
        {
            // Uses a 30-second timeout.
            CallApi(apiPath, request, onResponse, onFailed, 30f);
        }

        /// <summary>
        /// Call api to server.
        /// </summary>
        /// <param name="apiPath">Path for api.</param>
        /// <param name="request">Request data.</param>
        /// <param name="onResponse">Response event.</param>
        /// <param name="onFailed">Failed event.</param>
        /// <param name="timeout">Waiting time for timeout in seconds</param>
        public void CallApi(string apiPath, Hashtable request, OnResponse onResponse, OnFailed onFailed, float timeout)
        {
            // Shallow copy of the request, so the online path sends a separate table rather than
            // the caller's own; the offline path gets the original.
            var checkArgs = new Hashtable();
            if (request != null)
            {
                foreach (var key in request.Keys)
                {
                    checkArgs[key] = request[key];
                }
            }

            // set callback onResponse
            ApiServerConnector.OnResponse callOnResponse = (Hashtable response) =>
            {
				// The response is saved by API path before the cache changes.
				OfflineManager.Instance.SaveOfflieDataByURL(apiPath, response);

                // A null response gives null lists, and the cache then receives null for the
                // response as well.
                var delList = response != null ? response["del"] as ArrayList : null;
                var changedList = response != null ? response["update"] as ArrayList : null;
                _cache.Apply(response, changedList, delList);

                if (onResponse != null)
                    onResponse(response);
            };

            // set callback onFailed
            var callOnFailed = new ApiServerConnector.OnFailed((code, message, param) =>
            {
                // Failures go only to the caller; the cache is left unchanged.
                if (onFailed != null)
                    onFailed(code, message, param);
            });

			// Find returns the matching entry or null; for a listed path the two are equal and the
			// call goes online.
			var protocol = _onlineProtocol.Find (param => param.Equals (apiPath));
			if (protocol == apiPath) {
				var apiFullUrl = MakeFullUrl (apiPath);
				ServerConnector.CallApi (apiFullUrl, checkArgs, callOnResponse, callOnFailed, timeout);
			} else {
				// The offline call receives the original request and the bare path, not a full
				// URL.
				ServerConnector.CallApiOffline (apiPath, request, callOnResponse, callOnFailed);
			}
        }

        public void RegisterToSession(MemoryKeyValueCache.DataChanged dataChanged, List<string> subscriptionItems)
        {
            _cache.Register(dataChanged, subscriptionItems);
        }

        public void UnregisterFromSession(MemoryKeyValueCache.DataChanged dataChanged)
        {
            _cache.Unregister(dataChanged);
        }

        /// <summary>
        /// A server address cached under "server" takes precedence over the default; for example,
        /// server "S" and path "login" give "S/login".
        /// </summary>
        private string MakeFullUrl(string apiPath)
        {
            var apiServerUrl = (_cache["server"] as string);
            if (apiServerUrl == null)
            {
                apiServerUrl = _defaultServerUrl;
            }

            return apiServerUrl + "/" + apiPath;
        }

        private void Awake()
        {
            if (_serverConnector == null)
            {
                _serverConnector = gameObject.AddComponent<ApiServerConnector>();
            }
            // Initialize runs on every Awake, whether the connector already existed or was just
            // added.
            _serverConnector.Initialize();

            // The rename lets Instance find this object by name, and DontDestroyOnLoad keeps it
            // across scene loads.
            gameObject.name = lookupName;
            DontDestroyOnLoad(this);
        }

        public delegate void OnFailed(int errorCode, string errorMessage, Hashtable param);
        public delegate void OnResponse(Hashtable datas);
    }

    /// <summary>
    /// Runs commands, each a table with a "type" string and an "args" table.
    /// </summary>
    public class CommandHandler : MonoBehaviour
    {
        public void HandleCommand(Hashtable command)
        {
            Action func = FuncFactory.MakeFunc(command);
            if (func != null)
                func();
        }

        private class FuncFactory
        {
            private delegate Action GeneratorFunc(Hashtable args);
            /// <summary>
            /// Maps each supported type to a factory that builds an action from the args without
            /// running it.
            /// </summary>
            private static Dictionary<string, GeneratorFunc> _funcTable = new Dictionary<string, GeneratorFunc>
            {
                { "exit", MakeExitFunc}, 
                { "openUrl", MakeOpenUrlFunc},
                { "popup", MakePopupFunc},
                { "image", MakeImagePopupFunc},
            };

            public static Action MakeFunc(Hashtable command)
            {
                if (command != null)
                {
                    var type = command["type"] as string;
                    var args = command["args"] as Hashtable;

                    // A null command, a missing type or an unknown type each yield null, which
                    // HandleCommand treats as a no-op.
                    if (type != null && _funcTable.ContainsKey(type) && _funcTable[type] != null)
                    {
                        return _funcTable[type](args);
                    }
                }
                return null;
            }

            private static Action MakeExitFunc(Hashtable args)
            {
                return delegate ()
                {
                    Application.Quit();
                };
            }

            private static Action MakeOpenUrlFunc(Hashtable args)
            {
                // The URL is read when the action is built, not when it runs.
                string url = args["url"] as string;

                return delegate ()
                {
                    OpenURLUtil.OpenURL(url);
                };
            }

            private static Action MakePopupFunc(Hashtable args)
            {
                // The nested "okay" command is resolved only when OK is pressed and may be of any
                // type, including another popup.
                Action okayAction = delegate ()
                    {
                        Action func = MakeFunc(args["okay"] as Hashtable);
                        if (func != null)
                            func();
                    };
                Action cancelAction = null;

                // Without a "cancel" entry, the popup gets a null cancel action; the title and
                // message come from "title" and "msg".
                if (args["cancel"] != null)
                {
                    cancelAction = delegate ()
                        {
                            Action func = MakeFunc(args["cancel"] as Hashtable);
                            if (func != null)
                                func();
                        };
                }

                var entityData = new PopupEntityMetaData
                {
                    Title = args["title"] as string,
                    Message = args["msg"] as string,
                    OkayAction = okayAction,
                    CancelAction = cancelAction,
                };

                return delegate()
                {
                    GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", entityData);
                };
            }

            private static Action MakeImagePopupFunc(Hashtable args)
            {
                // Unlike the URL factory, image_url and link are read only when the action runs.
                return delegate()
                    {
                        PopupUtil.ShowImagePopup(
                            args["image_url"] as string,
                            args["link"] as string);
                    };
            }
        }

    }
}
