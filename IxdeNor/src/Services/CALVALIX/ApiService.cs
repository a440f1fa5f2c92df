/*
 * Wraps a remote JSON API for a heating configuration. It logs in with credentials from Constants
 * and keeps the returned token and the current configuration's id and code in Settings. It then
 * sends building, room, radiator, location and share requests against that configuration. Each
 * request builds its URL from a Constants path, the configuration id read from Settings and a
 * token query parameter, and decides success from the JSON "status" field rather than the HTTP
 * status code. Most calls first test the reply for an expired-token error and run
 * HandleExpiredToken, which logs in again and makes a duplicate of the stored configuration
 * current through GetConfigurationWithCode. Results go back to the caller or into Settings and the
 * shared DataService, and failures surface as false, null or a (false, null) tuple.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using IxdeNor.Helpers;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using Settings = IxdeNor.Helpers.CALVALIX.Settings;

namespace IxdeNor.Services.CALVALIX
{
    /// <summary>
    /// One instance keeps its HttpClient objects for its whole life. Every request method in this
    /// class goes through client, so that client's base address, Accept header and timeout apply to
    /// all of them.
    /// </summary>
    public class ApiService
    {
        /// <summary>
        /// Bound to Constants.ApiUrl in the constructor; the paths that the request methods pass to
        /// it are resolved against that base address.
        /// </summary>
        private HttpClient client;
        JsonSerializerSettings jsonSettings;
        private HttpClient dealerClient;

        public delegate void LoggedInHandler();
        public delegate void RestartAppEvent();

        /// <summary>
        /// Raised only by LoginAsyncIfNeeded, and only after both login and configuration creation
        /// have succeeded. The silent re-login in HandleExpiredToken does not raise it.
        /// </summary>
        public event LoggedInHandler OnLoggedIn;
        /// <summary>
        /// Raised from SaveTokenAndMeta when the server answers ok but sends an empty token. It can
        /// be given to the constructor or subscribed to later.
        /// </summary>
        public event RestartAppEvent OnRestartApp;

        /// <summary>
        /// Only prepares the JSON settings and the HTTP clients and sends no request. Whether the
        /// service counts as logged in depends only on a token already stored in Settings (see
        /// IsLoggedIn).
        /// </summary>
        public ApiService(RestartAppEvent restartEvent = null)
        {
            // A null argument leaves the event with no handler, and the ?.Invoke in
            // SaveTokenAndMeta then does nothing.
            OnRestartApp = restartEvent;

            jsonSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            // The base address comes from Constants.ApiUrl, so every relative path in the request
            // methods below lands on that server.
            client = new HttpClient
            {
                BaseAddress = new Uri(Constants.ApiUrl ?? "")
            };

            // Asks for JSON on every request. All response bodies are parsed as JSON afterwards,
            // so a body that is not JSON makes the parsing helpers report failure.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // A request that runs past ten seconds is cancelled and throws. Each request method
            // catches that and reports failure instead of waiting longer.
            client.Timeout = TimeSpan.FromSeconds(10);

            dealerClient = new HttpClient
            {
                BaseAddress = new Uri(Constants.GetDealers ?? "")
            };

            dealerClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            dealerClient.Timeout = TimeSpan.FromSeconds(10);
        }
        /// <summary>
        /// Shortcut to the app-wide data service. Writing Meta through it changes the state that
        /// the rest of the app reads, and Deserialize and ConvertFloatToString are shared helpers
        /// used by several requests.
        /// </summary>
        DataService DataService
        {
            get
            {
                // Resolved on every access, so it always returns the service the app holds at the
                // moment of the call.
                return App.Current.CALVALIXDataService;
            }
        }
        /// <summary>
        /// Language code sent with login and configuration creation, and as the lang query of
        /// GetMeta.
        /// </summary>
        string Language
        {
            get
            {
                // Falls back to "en" when the app's language has no code.
                return App.Current.Language.LanguageCode ?? "en";
            }
        }
        /// <summary>
        /// Only checks that a non-empty token is stored. It does not ask the server whether the
        /// token is still valid, so an expired token still counts as logged in here.
        /// </summary>
        public bool IsLoggedIn()
        {
            return !string.IsNullOrEmpty(Settings.GetString(Constants.Key_Token));
        }

        /// <summary>
        /// Calls LoginAsync every time, whether or not a token is already stored, and then creates
        /// a new server configuration named configName. OnLoggedIn fires only when both steps
        /// succeed.
        /// </summary>
        public async Task<bool> LoginAsyncIfNeeded(string configurationName = "defaultconfigname")
        {
            // LoginAsync never throws; every failure comes back as LoginResult.Failed.
            LoginResult loginResult = await LoginAsync();
            if (loginResult != LoginResult.Succeeded)
            {
                return false;
            }
            else
            {
                // A successful login is always followed by a new configuration, so the
                // configuration id, code and name in Settings are replaced each time this method
                // succeeds.
                if (!await CreateConfiguration(configurationName))
                {
                    return false;
                }
            }
            // Subscribers run before the awaiting caller resumes, with the token and the new
            // configuration already stored.
            OnLoggedIn?.Invoke();
            // Both failure paths have already returned, so this is true whenever it is reached.
            return loginResult == LoginResult.Succeeded;
        }

        /// <summary>
        /// Posts the credentials and language as a form and hands the body to SaveTokenAndMeta. The
        /// HTTP status code is never checked; only the JSON status inside the body decides the
        /// result.
        /// </summary>
        public async Task<LoginResult> LoginAsync()
        {
            // prepare the post parameters
            var values = new[]
                {
                    new KeyValuePair<string, string>("email", Constants.ApiUser),
                    new KeyValuePair<string, string>("password", Constants.ApiPassword),
                    new KeyValuePair<string, string>("language", Language)
            };
            // FormUrlEncodedContent sends the three pairs as an application/x-www-form-urlencoded
            // body.
            var content = new FormUrlEncodedContent(values);
            try
            {
                // Network errors and the ten-second timeout throw here and end in the outermost
                // catch as Failed.
                using (var response = await client.PostAsync(Constants.LoginPostPath, content))
                {
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    {
                        string json = null;
                        try
                        {
                            // An empty body does not stop here; it fails inside SaveTokenAndMeta,
                            // where it cannot produce a wrapper with an ok status.
                            json = reader.ReadToEnd();
                            if (json == null)
                            {
                                return LoginResult.Failed;
                            }
                            
                            // SaveTokenAndMeta stores the token and meta as a side effect, so a
                            // Succeeded result means Settings already holds the new token.
                            if (SaveTokenAndMeta(json))
                            {
                                return LoginResult.Succeeded;
                            }
                            else
                            {
                                return LoginResult.Failed;
                            }
                        }
                        catch (Exception ex) { 
                            return LoginResult.Failed; 
                        }
                    }
                }

            }
            catch (Exception ex) { return LoginResult.Failed; }
        }
        /// <summary>
        /// Requires a stored token. The token travels as a query parameter, while the name and
        /// language go in the form body. On an ok reply the new configuration's id, code and name
        /// are written to Settings, which makes it the configuration that all later calls address.
        /// </summary>
        public async Task<bool> CreateConfiguration(string configName = "defaultname")
        {
            // Only a null token counts as missing here, unlike the IsNullOrEmpty checks in the
            // room and radiator calls.
            if (Settings.GetString(Constants.Key_Token) == null)
            {
                await Task.Delay(1);
                return false;
            }
            // CreateConfigurationsPath is used as it is, with the token as the only query
            // parameter and no configuration id.
            string tempURL = Constants.CreateConfigurationsPath + "?token=" + Settings.GetString(Constants.Key_Token);

            // prepare the post parameters
            var values = new[]
                {
                new KeyValuePair<string, string>("name", configName),
                new KeyValuePair<string, string>("language", Language)
            };
            var content = new FormUrlEncodedContent(values);

            try
            {
                // An error or timeout while posting lands in the outermost catch and returns
                // false.
                using (var response = await client.PostAsync(tempURL, content))
                {
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    {
                        string json = null;
                        try
                        {
                            json = reader.ReadToEnd();
                            if (json != null)
                            {
                                // No expired-token check is made in this call; an error status
                                // simply returns false.
                                if (ResponseHasStatusOk(json))
                                {
                                    // This local shadows the field of the same name and is the one
                                    // passed to the deserializer.
                                    var jsonSettings = new JsonSerializerSettings
                                    {
                                        TraceWriter = null,
                                        NullValueHandling = NullValueHandling.Ignore
                                    };
                                    ApiResponse<ConfigurationCreateResponseData> result = null;
                                    try
                                    {
                                        result = JsonConvert.DeserializeObject<ApiResponse<ConfigurationCreateResponseData>>(json, jsonSettings);
                                        // An ok status without a result object still counts as
                                        // failure, and nothing is written to Settings then.
                                        if (result == null || result.Result == null)
                                        {
                                            return false;
                                        }
                                        // Settings.Set takes the value first and the key second,
                                        // here and throughout the class.
                                        Settings.Set(result.Result.Id, Constants.Key_ConfigurationId);
                                        Settings.Set(result.Result.Code, Constants.Key_ConfigurationCode);
                                        Settings.Set(result.Result.Name, Constants.Key_ConfigurationName);
                                        
                                        return true;
                                    }
                                    catch (Exception ex)
                                    {
                                        return false;
                                    }

                                }
                                else
                                    return false;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        catch (Exception ex)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex) { return false; }
        }
        /// <summary>
        /// Fetches the configurations known for the token and adopts the first one: its id,
        /// language and code go to Settings. It makes no expired-token check, so an error reply
        /// usually ends as false.
        /// </summary>
        public async Task<bool> GetConfigurations()
        {
            try
            {
                // Only a null token stops the call.
                if (Settings.GetString(Constants.Key_Token) == null)
                {
                    await Task.Delay(1);
                    return false;
                }

                // GetConfigurationsPath is used as it is, with the token as the only query
                // parameter.
                string tempURL = Constants.GetConfigurationsPath + "?token=" + Settings.GetString(Constants.Key_Token);

                using (var response = await client.GetAsync(tempURL))
                {
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    {
                        string json = reader.ReadToEnd();
                        if (json != null)
                        {
                            var jsonSettings = new JsonSerializerSettings
                            {
                                TraceWriter = null,
                                NullValueHandling = NullValueHandling.Ignore
                            };
                            ApiResponse<List<ConfigurationData>> result = null;
                            try
                            {
                                // Deserialization errors are swallowed, so a malformed body leaves
                                // result null and is answered by the check below.
                                result = JsonConvert.DeserializeObject<ApiResponse<List<ConfigurationData>>>(json, jsonSettings);
                            }
                            catch (Exception ex)
                            {

                            }
                            if (result == null || result.Result == null)
                            {
                                return false;
                            }
                            else
                            {
                                List<ConfigurationData> Configurations = result.Result;
                                if (Configurations != null)
                                {
                                    // An empty list still returns true but leaves the stored id,
                                    // language and code unchanged, so whatever configuration was
                                    // selected before stays in use.
                                    if (Configurations.Count > 0)
                                    {
                                        // Only index 0 is used; with three configurations
                                        // returned, the second and third are ignored.
                                        ConfigurationData config = Configurations[0];
                                        Settings.Set(config.Id, Constants.Key_ConfigurationId);
                                        Settings.Set(config.Language, Constants.Key_ConfigurationLanguage);
                                        Settings.Set(config.Code, Constants.Key_ConfigurationCode);
                                        
                                    }
                                }
                                // The configuration name in Settings is not touched by this call.
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Reached after an exception or when no result line above returned.
            return false;
        }

        /// <summary>
        /// Turns a login body into stored session state. A missing or non-ok status fails without
        /// side effects. An ok status with an empty token asks the app to restart through
        /// OnRestartApp and fails. Otherwise the token is stored and the meta from the result
        /// replaces DataService.Meta.
        /// </summary>
        bool SaveTokenAndMeta(string json)
        {
            var jsonSettings = new JsonSerializerSettings
            {
                TraceWriter = null,
                NullValueHandling = NullValueHandling.Ignore
            };
            ApiResponse<LoginResponseResult> result = null;
            try
            {
                // Any exception from the parser is swallowed, so malformed JSON reaches the next
                // check as a null result and fails.
                result = JsonConvert.DeserializeObject<ApiResponse<LoginResponseResult>>(json, jsonSettings);
            }
            catch (Exception ex)
            {

            }
            if (result == null)
            {
                return false;
            }
            // The comparison ignores case, so "OK" and "ok" both pass, while "error" or a missing
            // status fails.
            if (result.Status == null || !result.Status.ToLower().Equals("ok"))
            {
                return false;
            }
            if (string.IsNullOrEmpty(result.Result.Token))
            {
                // This is the only place in the class that raises OnRestartApp.
                OnRestartApp?.Invoke();
                return false;
            }
            // Every later request reads the token from Settings again, so replacing it here
            // switches all following calls to the new session.
            Settings.Set(result.Result.Token, Constants.Key_Token);
            // Login is one of two places that set DataService.Meta; GetMeta is the other.
            DataService.Meta = result.Result.Meta;
            return true;
        }

        /// <summary>
        /// Sends the building parameters of the current configuration as form fields. On an ok
        /// reply it stores the building that the server sends back, not the object passed in, as
        /// JSON under Key_BuildingData.
        /// </summary>
        public async Task<bool> PostBuilding(BuildingData building)
        {
            // A null building is rejected before any token or network work.
            if (building == null)
            {
                await Task.Delay(1);
                return false;
            }
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                if (string.IsNullOrEmpty(token))
                {
                    await Task.Delay(1);
                    return false;
                }

                // The configuration id comes from Settings, so the building is attached to
                // whatever configuration was last created, adopted or duplicated.
                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // The path is a format string that receives the configuration id, and the token
                // follows as a query parameter. With id 42 and token abc the URL is
                // string.Format(path, "42") + "?token=abc".
                string tempURL = string.Format(Constants.BuildingPostPath, configId.ToString()) + "?token=" + token;

                // The lambda, Uf and Ug values are floats and go through
                // DataService.ConvertFloatToString; all other fields use plain ToString.
                var values = new[]
                {
                new KeyValuePair<string, string>("insulation", building.Insulation.ToString()),
                new KeyValuePair<string, string>("ins_wall_thickness", building.InsulationWallThickness.ToString()),
                new KeyValuePair<string, string>("ins_wall_lambda", DataService.ConvertFloatToString(building.InsulationWallLambda)),
                new KeyValuePair<string, string>("ins_vbg_thickness", building.InsulationVBGThickness.ToString()),
                new KeyValuePair<string, string>("ins_vbg_lambda", DataService.ConvertFloatToString(building.InsulationVBGLambda)),
                new KeyValuePair<string, string>("ins_vbk_thickness", building.InsulationVBKThickness.ToString()),
                new KeyValuePair<string, string>("ins_vbk_lambda", DataService.ConvertFloatToString(building.InsulationVBKLambda)),
                new KeyValuePair<string, string>("ins_roof_thickness", building.InsulationRoofThickness.ToString()),
                new KeyValuePair<string, string>("ins_roof_lambda", DataService.ConvertFloatToString(building.InsulationRoofLambda)),
                new KeyValuePair<string, string>("windows_frame", building.WindowsFrame.ToString()),
                new KeyValuePair<string, string>("windows_frame_uf", DataService.ConvertFloatToString(building.WindowsFrameUF)),
                new KeyValuePair<string, string>("windows_glass", building.WindowsGlass.ToString()),
                new KeyValuePair<string, string>("windows_glass_ug", DataService.ConvertFloatToString(building.WindowsGlassUG)),
                new KeyValuePair<string, string>("ventilation", building.Ventilation.ToString()),
                new KeyValuePair<string, string>("heating_regime", building.HeatingRegime.ToString()),
                new KeyValuePair<string, string>("departure_temperature", building.DepartureTemperature.ToString()),
                new KeyValuePair<string, string>("return_temperature", building.ReturnTemperature.ToString())
            };
                var content = new FormUrlEncodedContent(values);
              
                // Posting errors and timeouts throw here and reach the outer catch, which leads to
                // the final return false.
                using (var response = await client.PostAsync(tempURL, content))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var responseStream = new StreamReader(stream))
                    {
                        string str = null;
                        try
                        {
                            str = responseStream.ReadToEnd();
                            if (str != null)
                            {
                                // On an expired token, HandleExpiredToken logs in again and
                                // switches to a duplicated configuration. The building request is
                                // not repeated, and the status check below still reads the reply
                                // already received.
                                if (ResponseHasExpiredToken(str))
                                {
                                    if (!await HandleExpiredToken())
                                    {
                                        return false;
                                    }
                                }
                                // The status is read once and reused for the final return.
                                bool isOk = ResponseHasStatusOk(str);
                                if (isOk)
                                {
                                    // DataService.Deserialize does the typed parse; any exception
                                    // from it is caught below and returns false.
                                    var result = DataService.Deserialize<ApiResponse<BuildingData>>(str);
                                    if (result == null || result.Result == null)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        // The returned building is serialized again, so the stored
                                        // JSON follows the client's BuildingData model rather than
                                        // the raw response text.
                                        string building_json = JsonConvert.SerializeObject(result.Result);
                                        if (building_json == null)
                                        {
                                            return false;
                                        }
                                        // Stored through SetJson under Key_BuildingData, the key
                                        // that GetConfigurationWithCode also writes.
                                        Settings.SetJson(building_json, Constants.Key_BuildingData);
                                        return true;
                                    }

                                }
                                // Reached only when the status is not ok, so this returns false.
                                return isOk;
                            }
                            else
                                return false;
                        }
                        catch (Exception ex) { 
                            return false; 
                        }
                    }
                }
            }
            catch (Exception ex) { }
            // Reached only when an exception escaped the inner handling.
            return false;
        }
        /// <summary>
        /// Builds the form body shared by PutRoom and PostRoom. The first window surface is always
        /// sent, and windows 2 to 10 are added only while WindowsValues has that many entries. A
        /// list of 3 surfaces yields surface_window_1 to surface_window_3, and entries after the
        /// tenth are not sent.
        /// </summary>
        private FormUrlEncodedContent GetFormContentForURL(RoomData room)
        {
            // A null room yields null, which both callers check before sending.
            if (room == null)
            {
                return null;
            }

            // A null or empty WindowsValues makes windows[0] below throw. Both callers call this
            // method inside their try blocks and turn that into (false, null).
            List<float> windows = room.WindowsValues;
            // The windows field comes from NumberOfWindows, separately from how many surfaces the
            // list holds.
            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>() {
                    new KeyValuePair<string, string>("name", room.Name),
                    new KeyValuePair<string, string>("room_type", room.RoomType.ToString()),
                    new KeyValuePair<string, string>("above_room", room.AboveRoom.ToString()),
                    new KeyValuePair<string, string>("below_room", room.BelowRoom.ToString()),
                    new KeyValuePair<string, string>("surface", DataService.ConvertFloatToString(room.Surface)),
                    new KeyValuePair<string, string>("height",DataService.ConvertFloatToString(room.Height)),
                    new KeyValuePair<string, string>("length_outside_wall", DataService.ConvertFloatToString(room.LengthOutsideWall)),
                    new KeyValuePair<string, string>("windows", room.NumberOfWindows.ToString()),
                    new KeyValuePair<string, string>("surface_window_1", DataService.ConvertFloatToString(windows[0]))
                };
            // Each step tests the list's count, so the added keys always run consecutively from 2
            // with no gaps.
            if (windows.Count > 1)
            {
                values.Add(new KeyValuePair<string, string>("surface_window_2", DataService.ConvertFloatToString(windows[1])));
            }
            if (windows.Count > 2)
            {
                values.Add(new KeyValuePair<string, string>("surface_window_3", DataService.ConvertFloatToString(windows[2])));
            }
            if (windows.Count > 3)
            {
                values.Add(new KeyValuePair<string, string>("surface_window_4", DataService.ConvertFloatToString(windows[3])));
            }
            if (windows.Count > 4)
            {
                values.Add(new KeyValuePair<string, string>("surface_window_5", DataService.ConvertFloatToString(windows[4])));
            }
            if (windows.Count > 5)
            {
                values.Add(new KeyValuePair<string, string>("surface_window_6", DataService.ConvertFloatToString(windows[5])));
            }
            if (windows.Count > 6)
            {
                values.Add(new KeyValuePair<string, string>("surface_window_7", DataService.ConvertFloatToString(windows[6])));
            }
            if (windows.Count > 7)
            {
                values.Add(new KeyValuePair<string, string>("surface_window_8", DataService.ConvertFloatToString(windows[7])));
            }
            if (windows.Count > 8)
            {
                values.Add(new KeyValuePair<string, string>("surface_window_9", DataService.ConvertFloatToString(windows[8])));
            }
            if (windows.Count > 9)
            {
                values.Add(new KeyValuePair<string, string>("surface_window_10", DataService.ConvertFloatToString(windows[9])));
            }
            // The pairs are encoded in the order they were added.
            return new FormUrlEncodedContent(values);
            
        }
        /// <summary>
        /// Updates an existing room and returns the room as the server sent it back. The rooms
        /// stored in Settings are not updated here; that is left to the caller.
        /// </summary>
        public async Task<Tuple<bool, RoomData>> PutRoom(RoomData room)
        {
            // A null room is rejected before any request.
            if(room == null)
            {
                return new Tuple<bool, RoomData>(false, null);
            }
            
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                if (string.IsNullOrEmpty(token))
                {
                    return new Tuple<bool, RoomData>(false, null);
                }

                // The configuration id is read from Settings for every call, so the room is
                // addressed inside the current configuration.
                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // The URL is the formatted path, then the room id, then the token query; for
                // configuration 42, room 17 and token abc it ends in "17?token=abc".
                string tempURL = string.Format(Constants.RoomPutPath, configId.ToString()) + room.Id.ToString() + "?token=" + token;

                var content = GetFormContentForURL(room);
                if (content == null)
                {
                    return new Tuple<bool, RoomData>(false, null);
                }
                // Errors and timeouts while sending throw here and reach the outermost catch,
                // which returns (false, null).
                using (var response = await client.PutAsync(tempURL, content))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var responseStream = new StreamReader(stream))
                    {
                        try
                        {
                            string str = responseStream.ReadToEnd();
                            if (str != null)
                            {
                                // After a successful renewal the request is not sent again; the
                                // status check below still reads this reply.
                                if (ResponseHasExpiredToken(str))
                                {
                                    if (!await HandleExpiredToken())
                                    {
                                        return new Tuple<bool, RoomData>(false, null);
                                    }
                                }
                                if (ResponseHasStatusOk(str))
                                {
                                    try
                                    {
                                        // Any exception while deserializing or reading the result
                                        // is caught below and returns (false, null).
                                        ApiResponse<RoomData> result = DataService.Deserialize<ApiResponse<RoomData>>(str);
                                        if(result.Result != null)
                                        {
                                            // The tuple's second item is the server's copy of the
                                            // room, which the caller can use in place of the one
                                            // it sent.
                                            return new Tuple<bool, RoomData>(true, result.Result);
                                        }
                                        else
                                        {
                                            return new Tuple<bool, RoomData>(false, null);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        return new Tuple<bool, RoomData>(false, null);
                                    }
                                }
                                else
                                    return new Tuple<bool, RoomData>(false, null);
                            }
                            else
                            {
                                return new Tuple<bool, RoomData>(false, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            return new Tuple<bool, RoomData>(false, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return new Tuple<bool, RoomData>(false, null);
            }
        }
        /// <summary>
        /// Creates a room in the current configuration from the same form fields as PutRoom. On
        /// success it returns the room from the server's reply; the rooms stored in Settings are
        /// left to the caller.
        /// </summary>
        public async Task<Tuple<bool, RoomData>> PostRoom(RoomData room)
        {
            if (room == null)
            {
                return new Tuple<bool, RoomData>(false, null);
            }

            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                if (string.IsNullOrEmpty(token))
                {
                    return new Tuple<bool, RoomData>(false, null);
                }

                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // Unlike PutRoom, no room id goes into the URL; the created room comes back in the
                // reply.
                string tempURL = string.Format(Constants.RoomPostPath, configId.ToString()) + "?token=" + token;

                var content = GetFormContentForURL(room);
                if(content == null)
                {
                    return new Tuple<bool, RoomData>(false, null);
                }
                using (var response = await client.PostAsync(tempURL, content))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var responseStream = new StreamReader(stream))
                    {
                        try
                        {
                            string str = responseStream.ReadToEnd();
                            if (str != null)
                            {
                                if (ResponseHasExpiredToken(str))
                                {
                                    if (!await HandleExpiredToken())
                                    {
                                        return new Tuple<bool, RoomData>(false, null);
                                    }
                                }
                                // A reply whose status is not ok returns (false, null) without
                                // deserializing.
                                if (ResponseHasStatusOk(str))
                                {
                                    try
                                    {
                                        ApiResponse<RoomData> result = DataService.Deserialize<ApiResponse<RoomData>>(str);
                                        if (result.Result != null)
                                        {
                                            // Only a non-null result counts as success.
                                            return new Tuple<bool, RoomData>(true, result.Result);
                                        }
                                        else
                                        {
                                            return new Tuple<bool, RoomData>(false, null);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        return new Tuple<bool, RoomData>(false, null);
                                    }
                                }
                                else
                                    return new Tuple<bool, RoomData>(false, null);
                            }
                            else
                            {
                                return new Tuple<bool, RoomData>(false, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            return new Tuple<bool, RoomData>(false, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return new Tuple<bool, RoomData>(false, null);
            }
        }

        /// <summary>
        /// Posts a comma-separated list of collection ids for one room and returns the collections
        /// the server reports back, each marked Selected.
        /// </summary>
        public async Task<Tuple<bool, List<Collection>>> AddCollectionsToRoom(int roomId, List<int> collectionIds)
        {
            try
            {
                // A null list is treated as empty, so collection_ids is sent as an empty string.
                if (collectionIds == null)
                {
                    collectionIds = new List<int>();
                }

                // Both null and empty tokens end the call before any request.
                string token = Settings.GetString(Constants.Key_Token);
                if (string.IsNullOrEmpty(token))
                {
                    return new Tuple<bool, List<Collection>>(false, null);
                }

                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // The configuration id and the room id are the first and second format arguments.
                string tempURL = string.Format(Constants.AddCollectionsToRoom, configId, roomId.ToString()) + "?token=" + token;
                // prepare the post parameters
                string ids = "";
                // Joins the ids with commas and no trailing comma: [3, 7, 12] becomes "3,7,12",
                // and a single id 5 becomes "5".
                for (int i = 0; i < collectionIds.Count; i++)
                {
                    int value = collectionIds[i];
                    ids += value;
                    if (i != collectionIds.Count - 1)
                    {
                        ids += ",";
                    }
                }

                var values = new[]
                {
                    new KeyValuePair<string, string>("collection_ids", ids)
                };
                var content = new FormUrlEncodedContent(values);
                // Errors and timeouts during the post reach the outermost catch, and the method
                // ends with (false, null).
                using (var response = await client.PostAsync(tempURL, content))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var responseStream = new StreamReader(stream))
                    {
                        string str = null;
                        try
                        {
                            str = responseStream.ReadToEnd();
                            if (str != null)
                            {
                                if (ResponseHasExpiredToken(str))
                                {
                                    if (!await HandleExpiredToken())
                                    {
                                        return new Tuple<bool, List<Collection>>(false, null);
                                    }
                                }
                                // Success is judged on the reply already read; a renewed token
                                // does not repeat the post.
                                if (ResponseHasStatusOk(str))
                                {
                                    List<Collection> collections = new List<Collection>();
                                    // The result array is read field by field instead of through a
                                    // model. If "result" is present but not an array, the cast
                                    // throws and the catch returns (false, null); a missing
                                    // "result" gives an empty list with true.
                                    JObject o = JObject.Parse(str);
                                    JArray collectionTokens = (JArray)o["result"];
                                    if(collectionTokens != null)
                                    {
                                        Collection collection;
                                        foreach (JToken collectionToken in collectionTokens)
                                        {
                                            collection = new Collection();
                                            // id is required: a missing id makes the int cast
                                            // throw and the whole call fail. name and image_path
                                            // may be absent and then become null.
                                            collection.Id = (int)collectionToken["id"];
                                            collection.Name = (string)collectionToken["name"];
                                            collection.ImagePath = (string)collectionToken["image_path"];
                                            // family_amount is optional; when it is absent,
                                            // FamilyAmount keeps the value a new Collection starts
                                            // with.
                                            if (collectionToken["family_amount"] != null)
                                            {
                                                collection.FamilyAmount = (int)collectionToken["family_amount"];
                                            }
                                            // Every returned collection is marked Selected before
                                            // it is handed back.
                                            collection.Selected = true;
                                            collections.Add(collection);
                                        }
                                    }
                                    // An empty list with true means the server answered ok but
                                    // sent no collections.
                                    return new Tuple<bool, List<Collection>>(true, collections);
                                }
                                else
                                    return new Tuple<bool, List<Collection>>(false, null);
                            }
                            else
                            {
                                return new Tuple<bool, List<Collection>>(false, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            return new Tuple<bool, List<Collection>>(false, null);
                        }
                    }
                }
            }
            catch
            {

            }
            // Reached only when an exception escaped the inner handling.
            return new Tuple<bool, List<Collection>>(false, null);
        }

        /// <summary>
        /// Deletes a room by id with an HTTP DELETE and reports only the JSON status. The rooms
        /// stored in Settings are not changed here.
        /// </summary>
        public async Task<bool> DestroyRoom(int id)
        {
            try
            {
                // Both null and empty tokens end the call before any request.
                string token = Settings.GetString(Constants.Key_Token);
                if (string.IsNullOrEmpty(token))
                {
                    await Task.Delay(1);
                    return false;
                }

                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // Built like the PutRoom URL: formatted path, room id, then the token query, e.g.
                // "...17?token=abc" for room 17.
                string tempURL = string.Format(Constants.RoomDeleteDestroyPath, configId.ToString()) + id.ToString() + "?token=" + token;

                // Errors and timeouts during the delete reach the outer catch, and the method
                // returns false.
                using (var response = await client.DeleteAsync(tempURL))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var responseStream = new StreamReader(stream))
                    {
                        try
                        {
                            string str = responseStream.ReadToEnd();
                            if (str != null)
                            {
                                if (ResponseHasExpiredToken(str))
                                {
                                    if (!await HandleExpiredToken())
                                    {
                                        return false;
                                    }
                                }
                                // After a successful renewal this still reads the reply already
                                // received, since the delete is not sent again.
                                return ResponseHasStatusOk(str);
                            }
                            else
                                return false;
                        }
                        catch (Exception ex) { }
                    }
                }
            }
            catch (Exception ex) { }
            return false;
        }
        /// <summary>
        /// Deletes one radiator from a room. The server answers with the updated room, which
        /// replaces the room with the same id in the rooms JSON stored in Settings. The list is
        /// then saved back and the app is told that rooms changed.
        /// </summary>
        public async Task<bool> DeleteRadiator(int roomId, int radiatorId)
        {
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                if (string.IsNullOrEmpty(token))
                {
                    return false;
                }

                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // Configuration, room and radiator ids are the three format arguments, in that
                // order.
                string tempURL = string.Format(Constants.DeleteRadiator, configId, roomId, radiatorId) + "?token=" + token;

                // Errors and timeouts during the delete reach the outer catch and end as false.
                using (var response = await client.DeleteAsync(tempURL))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var responseStream = new StreamReader(stream))
                    {
                        string str = null;
                        try
                        {
                            str = responseStream.ReadToEnd();
                            if (str != null)
                            {
                                if (ResponseHasExpiredToken(str))
                                {
                                    if (!await HandleExpiredToken())
                                    {
                                        return false;
                                    }
                                }
                                // A reply whose status is not ok skips the merge and ends at the
                                // final return false.
                                if (ResponseHasStatusOk(str))
                                {
                                    try
                                    {
                                        ApiResponse<RoomData> result = DataService.Deserialize<ApiResponse<RoomData>>(str);
                                        if (result.Result != null)
                                        {
                                            // Stored rooms data must be changed!
                                            RoomData modifiedRoom = result.Result;
                                            // Reads the rooms JSON last written by GetRooms,
                                            // GetConfigurationWithCode or an earlier merge.
                                            string roomsdata_json = Settings.GetJson(Constants.KeyRoomsDatas);
                                            RoomsData storedRoomsData = App.Current.CALVALIXDataService.Deserialize<RoomsData>(roomsdata_json);
                                            // Rooms are matched by Id and only the first match is
                                            // replaced. If the room is not stored at all, the list
                                            // is saved back unchanged, yet the changed message is
                                            // still sent and true returned.
                                            List<RoomData> modifiedRoomList = storedRoomsData.Rooms.Where(x => x.Id == modifiedRoom.Id).ToList();
                                            if (modifiedRoomList.Count() > 0)
                                            {
                                                // There must be only one room with the given ID!
                                                RoomData modifiedRoomOld = modifiedRoomList[0];
                                                // IndexOf locates the matched entry so it can be
                                                // overwritten in place, which keeps the order of the
                                                // rooms.
                                                int index = storedRoomsData.Rooms.IndexOf(modifiedRoomOld);
                                                if (index != -1)
                                                {
                                                    storedRoomsData.Rooms[index] = modifiedRoom;
                                                }
                                            }
                                            // The whole rooms list is serialized and written back
                                            // before the message is sent, so anything reacting to
                                            // the message reads the new data from Settings.
                                            Settings.SetJson(JsonConvert.SerializeObject(storedRoomsData), Constants.KeyRoomsDatas);
                                            // Every successful merge in this class is followed by
                                            // this message; GetRooms sends it too.
                                            App.Current.CALVALIXSendRoomsChangedMessage();
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        return false;
                                    }
                                }

                            }
                            else
                                return false;
                        }
                        catch (Exception ex) { }
                    }
                }
            }
            catch (Exception ex) { 
            }
            // Reached after a failed status, an exception or a failed token renewal.
            return false;
        }
        /// <summary>
        /// PUTs a new color and connection code for one radiator. Like DeleteRadiator, it merges
        /// the room returned by the server into the stored rooms JSON and then raises the
        /// rooms-changed message.
        /// </summary>
        public async Task<bool> ChangeRadiator(int roomId, int radiatorId, string colorCode, string connectionCode)
        {
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                if (string.IsNullOrEmpty(token))
                {
                    return false;
                }

                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // Configuration, room and radiator ids are the three format arguments, as in
                // DeleteRadiator.
                string tempURL = string.Format(Constants.ChangeRadiator, configId, roomId, radiatorId) + "?token=" + token;

                // Both codes are sent as given; neither is checked for null here.
                var content = new FormUrlEncodedContent(new[]
                    {
                    new KeyValuePair<string, string>("color", colorCode),
                    new KeyValuePair<string, string>("connection", connectionCode)
                });
                // Errors and timeouts during the put reach the outer catch and end as false.
                using (var response = await client.PutAsync(tempURL, content))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var responseStream = new StreamReader(stream))
                    {
                        string str = null;
                        try
                        {
                            str = responseStream.ReadToEnd();
                            if (str != null)
                            {
                                if (ResponseHasExpiredToken(str))
                                {
                                    if (!await HandleExpiredToken())
                                    {
                                        return false;
                                    }
                                }
                                // A reply that is not ok skips the merge and ends at the final
                                // return false.
                                if (ResponseHasStatusOk(str))
                                {
                                    ApiResponse<RoomData> result = null;
                                    try
                                    {
                                        result = DataService.Deserialize<ApiResponse<RoomData>>(str);
                                        if (result.Result != null)
                                        {
                                            // Stored rooms data must be changed!
                                            RoomData modifiedRoom = result.Result;
                                            // Same read, replace-by-id and save sequence as in
                                            // DeleteRadiator, so all three radiator calls leave
                                            // the stored rooms in one shape.
                                            string roomsdata_json = Settings.GetJson(Constants.KeyRoomsDatas);
                                            RoomsData storedRoomsData = App.Current.CALVALIXDataService.Deserialize<RoomsData>(roomsdata_json);
                                            List<RoomData> modifiedRoomList = storedRoomsData.Rooms.Where(x => x.Id == modifiedRoom.Id).ToList();
                                            if (modifiedRoomList.Count() > 0)
                                            {
                                                // There must be only one room with the given ID!
                                                RoomData modifiedRoomOld = modifiedRoomList[0];
                                                int index = storedRoomsData.Rooms.IndexOf(modifiedRoomOld);
                                                if (index != -1)
                                                {
                                                    storedRoomsData.Rooms[index] = modifiedRoom;
                                                }
                                            }
                                            // Written before the message is sent, so listeners see
                                            // the updated radiator.
                                            Settings.SetJson(JsonConvert.SerializeObject(storedRoomsData), Constants.KeyRoomsDatas);
                                            App.Current.CALVALIXSendRoomsChangedMessage();
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        return false;
                                    }
                                }
                            }
                            else
                                return false;
                        }
                        catch (Exception ex) { }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Reached after a non-ok status, an exception or a failed token renewal.
            return false;
        }
        /// <summary>
        /// Adds an article as a radiator to a room, with its color, connection and power. It then
        /// merges the returned room into the stored rooms as DeleteRadiator does.
        /// </summary>
        public async Task<bool> AddRadiatorToRoom(int roomId, string articleCode, string colorCode, string connection, int power)
        {
            // A null color or connection is rejected before any request; articleCode is not
            // checked here.
            if (colorCode == null || connection == null)
            {
                return false;
            }
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                if (string.IsNullOrEmpty(token))
                {
                    return false;
                }

                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // The configuration id and the room id are the two format arguments.
                string tempURL = string.Format(Constants.AddRadiatorToRoom, configId, roomId) + "?token=" + token;
                // Power goes out as its integer text; a power of 1200 is sent as "1200".
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("code", articleCode),
                    new KeyValuePair<string, string>("color", colorCode),
                    new KeyValuePair<string, string>("connection", connection),
                    new KeyValuePair<string, string>("power", power.ToString())
                });
                // Errors and timeouts while posting reach the outer catch and end as false.
                using (var response = await client.PostAsync(tempURL, content))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var responseStream = new StreamReader(stream))
                    {
                        string str = null;
                        try
                        {
                            str = responseStream.ReadToEnd();
                            if (str != null)
                            {
                                // After a renewal the reply used below is still the one already
                                // received; the radiator is not posted again.
                                if (ResponseHasExpiredToken(str))
                                {
                                    if (!await HandleExpiredToken())
                                    {
                                        return false;
                                    }
                                }
                                if (ResponseHasStatusOk(str))
                                {
                                    ApiResponse<RoomData> result = null;
                                    try
                                    {
                                        result = DataService.Deserialize<ApiResponse<RoomData>>(str);
                                        if (result.Result != null)
                                        {
                                            // Stored rooms data must be changed!
                                            RoomData modifiedRoom = result.Result;
                                            string roomsdata_json = Settings.GetJson(Constants.KeyRoomsDatas);
                                            RoomsData storedRoomsData = App.Current.CALVALIXDataService.Deserialize<RoomsData>(roomsdata_json);
                                            List<RoomData> modifiedRoomList = storedRoomsData.Rooms.Where(x => x.Id == modifiedRoom.Id).ToList();
                                            // When the room is found, its stored entry is replaced
                                            // by the server's copy with the new radiator; when it
                                            // is not found, nothing is replaced.
                                            if(modifiedRoomList.Count() > 0)
                                            {
                                                // There must be only one room with the given ID!
                                                RoomData modifiedRoomOld = modifiedRoomList[0];
                                                int index = storedRoomsData.Rooms.IndexOf(modifiedRoomOld);
                                                if(index != -1)
                                                {
                                                    storedRoomsData.Rooms[index] = modifiedRoom;
                                                }
                                            }
                                            // The stored rooms are saved and announced even when
                                            // no entry was replaced.
                                            Settings.SetJson(JsonConvert.SerializeObject(storedRoomsData), Constants.KeyRoomsDatas);
                                            App.Current.CALVALIXSendRoomsChangedMessage();
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        return false;
                                    }
                                }
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        catch (Exception ex) { }
                    }
                }
            }
            catch (Exception ex) { }
            // Reached after an exception or a failed token renewal.
            return false;
        }
        /// <summary>
        /// Posts country and region ids for the current configuration, using the defaults when the
        /// caller passes none. Only the JSON status is reported, and nothing is stored locally.
        /// </summary>
        public async Task<bool> PostLocation(int country = 2, int region = 0)
        {

            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                if (string.IsNullOrEmpty(token))
                {
                    return false;
                }

                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // The configuration id is the only format argument.
                string tempURL = string.Format(Constants.LocationPostPath, configId) + "?token=" + token;

                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("country", country.ToString()),
                    new KeyValuePair<string, string>("region", region.ToString())
                });
                // Errors and timeouts while posting reach the outer catch and end as false.
                using (var response = await client.PostAsync(tempURL, content))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var responseStream = new StreamReader(stream))
                    {
                        string str = null;
                        try
                        {
                            str = responseStream.ReadToEnd();
                            if (str != null)
                            {
                                if (ResponseHasExpiredToken(str))
                                {
                                    if (!await HandleExpiredToken())
                                    {
                                        return false;
                                    }
                                }
                                // Reads the reply already received, also after a renewed token.
                                return ResponseHasStatusOk(str);
                            }
                            else
                                return false;
                        }
                        catch (Exception ex) { }
                    }
                }
            }
            catch (Exception ex) { }
            return false;
        }

        /// <summary>
        /// Fetches the color and connection options for a product family in the current
        /// configuration. It returns the deserialized result, or null on any failure, including an
        /// expired token that could not be renewed.
        /// </summary>
        public async Task<OptionsResponse> GetOptions(int productFamilyId)
        {
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // Only a null token stops the call; an empty string would still be sent.
                if (token == null)
                {
                    return null;
                }
                // The configuration id and the product family id are the format arguments; the
                // token is read from Settings again for the query.
                string tempURL = string.Format(Constants.GetColorsAndConnections, configId, productFamilyId) + "?token=" + Settings.GetString(Constants.Key_Token);

                // Errors and timeouts during the request reach the outer catch and end as null.
                using (var response = await client.GetAsync(tempURL))
                {
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    {
                        string json = reader.ReadToEnd();
                        if (json != null)
                        {
                            // After a renewal, the body deserialized below is still the reply to
                            // this request; the request is not repeated.
                            if (ResponseHasExpiredToken(json))
                            {
                                if (!await HandleExpiredToken())
                                {
                                    return null;
                                }
                            }

                            var jsonSettings = new JsonSerializerSettings
                            {
                                TraceWriter = null,
                                NullValueHandling = NullValueHandling.Ignore
                            };
                            ApiResponse<OptionsResponse> result = null;
                            try
                            {
                                // Parser exceptions are swallowed, so a body that does not fit the
                                // model leaves result null.
                                result = JsonConvert.DeserializeObject<ApiResponse<OptionsResponse>>(json, jsonSettings);
                            }
                            catch (Exception ex)
                            {

                            }
                            // The status field is not checked; a missing result is what marks
                            // failure.
                            if (result == null || result.Result == null)
                            {
                                return null;
                            }
                            return result.Result;
                        }
                    }
                }

            }
            catch (Exception ex) { }
            return null;
        }

        /// <summary>
        /// Lists the articles for a product family in one room of the current configuration. Null
        /// means failure, while an empty list from the server is passed through as is.
        /// </summary>
        public async Task<List<Article>> GetArticles(int productFamilyId, int roomId)
        {
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                if (token == null)
                {
                    return null;
                }
                // Configuration, product family and room ids are the three format arguments.
                string tempURL = string.Format(Constants.GetArticles, configId, productFamilyId, roomId) + "?token=" + Settings.GetString(Constants.Key_Token);

                using (var response = await client.GetAsync(tempURL))
                {
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    {
                        string json = reader.ReadToEnd();
                        if (json != null)
                        {
                            // As in GetOptions, a renewed token does not repeat the request; the
                            // body below is still the first reply.
                            if (ResponseHasExpiredToken(json))
                            {
                                if (!await HandleExpiredToken())
                                {
                                    return null;
                                }
                            }

                            var jsonSettings = new JsonSerializerSettings
                            {
                                TraceWriter = null,
                                NullValueHandling = NullValueHandling.Ignore
                            };
                            ApiResponse<List<Article>> result = null;
                            try
                            {
                                result = JsonConvert.DeserializeObject<ApiResponse<List<Article>>>(json, jsonSettings);
                            }
                            catch (Exception ex)
                            {
                            }
                            // A missing result or a parse failure both give null.
                            if (result == null || result.Result == null)
                            {
                                return null;
                            }
                            return result.Result;
                        }
                    }
                }

            }
            catch (Exception ex) { }
            return null;
        }

        /// <summary>
        /// Looks up a configuration by its code, asks the server to duplicate it and makes the copy
        /// current: its id, code, name, country, region, building and rooms are written to
        /// Settings. HandleExpiredToken calls it with the stored code after logging in again. It
        /// makes no expired-token check of its own, so it cannot call back into HandleExpiredToken.
        /// </summary>
        public async Task<bool> GetConfigurationWithCode(string code)
        {
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                // Both the token and the code must be present; the code is appended to the query
                // as given.
                if (token == null || code == null)
                {
                    return false;
                }
                // GetConfigurationWithCode is used as it is, with token and code as query
                // parameters.
                string tempURL = Constants.GetConfigurationWithCode + "?token=" + Settings.GetString(Constants.Key_Token) + "&code=" + code;

                using (var response = await client.GetAsync(tempURL))
                {
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    {
                        string json = reader.ReadToEnd();
                        if (json != null)
                        {
                            var jsonSettings = new JsonSerializerSettings
                            {
                                TraceWriter = null,
                                NullValueHandling = NullValueHandling.Ignore
                            };
                            // A body that is not a JSON object makes Parse throw, and the outer
                            // catch returns false.
                            JObject o = JObject.Parse(json);
                            if (o == null)
                            {
                                return false;
                            }
                            // If "result" is not an object the cast throws, and the outer catch
                            // returns false.
                            JObject result = (JObject)o["result"];
                            if (result == null)
                            {
                                return false;
                            }

                            if (result["id"] == null)
                            {
                                return false;
                            }
                            // Only presence matters for this first id; it is overwritten by the
                            // duplicate's id below before anything uses it.
                            int id = (int)result["id"];
                            string name = (string)result["name"];
                            if (name == null)
                            {
                                name = "";
                            }

                            // The original's name is stored now and replaced by the duplicate's
                            // name after the second request, so a failure in between leaves the
                            // original name in Settings.
                            Settings.Set(name, Constants.Key_ConfigurationName);

                            // PostConfigurationDuplicate is used as it is, with the token as the
                            // only query parameter.
                            string tempURLDuplicate = Constants.PostConfigurationDuplicate + "?token=" + Settings.GetString(Constants.Key_Token);

                            // The duplicate request sends a JSON body with the code and name, not
                            // a form as the other calls do.
                            HttpContent content = new StringContent(JsonConvert.SerializeObject(new { code = code, name = name }), Encoding.UTF8, "application/json");
                            using (var response2 = await client.PostAsync(tempURLDuplicate, content))
                            {
                                using (var reader2 = new StreamReader(await response2.Content.ReadAsStreamAsync()))
                                {
                                    json = reader2.ReadToEnd();
                                    if (json == null)
                                    {
                                        return false;
                                    }

                                    // The duplicate's reply goes through the same object, result
                                    // and id checks as the first reply.
                                    o = JObject.Parse(json);
                                    if (o == null)
                                    {
                                        return false;
                                    }

                                    result = (JObject)o["result"];
                                    if (result == null)
                                    {
                                        return false;
                                    }

                                    if (result["id"] == null)
                                    {
                                        return false;
                                    }
                                    id = (int)result["id"];
                                    name = (string)result["name"];
                                    if (name == null)
                                    {
                                        name = "";
                                    }

                                    Settings.Set(name, Constants.Key_ConfigurationName);

                                    // A duplicate without a code is stored with an empty code.
                                    string codeNew = (string)result["code"];

                                    if (codeNew == null)
                                    {
                                        codeNew = "";
                                    }

                                    // country and region_city are read from the raw JSON before
                                    // the typed parse. If building or either field is missing, the
                                    // cast throws outside the inner try, and the outer catch
                                    // returns false with only the name already stored.
                                    int country_id = (int)result["building"]["country"];
                                    int region_id = (int)result["building"]["region_city"];

                                    ApiResponse<ConfigurationByCode> resultConfig = null;
                                    try
                                    {
                                        // The typed parse of the same body supplies the building
                                        // and rooms to store.
                                        resultConfig = DataService.Deserialize<ApiResponse<ConfigurationByCode>>(json);
                                        if(resultConfig != null)
                                        {
                                            // Building and rooms must both be present before any
                                            // of the values below are written; otherwise nothing
                                            // from this block is stored.
                                            if (resultConfig.Result.Building != null)
                                            {
                                                if (resultConfig.Result.Rooms != null)
                                                {
                                                    string building_json = JsonConvert.SerializeObject(resultConfig.Result.Building);
                                                    string roomsdata_json = null;
                                                    if (resultConfig.Result.Rooms != null)
                                                    {
                                                        // Wrapped in RoomsData so the stored JSON has the
                                                        // shape that the radiator methods and GetRooms use.
                                                        roomsdata_json = JsonConvert.SerializeObject(new RoomsData { Rooms = resultConfig.Result.Rooms });
                                                    }
                                                    else
                                                    {
                                                        roomsdata_json = JsonConvert.SerializeObject(new RoomsData());
                                                    }
                                                    // All the values are written together only here, so
                                                    // id, code, location, building and rooms switch to
                                                    // the copy in one step.
                                                    Settings.Set(id, Constants.Key_ConfigurationId);
                                                    Settings.Set(codeNew, Constants.Key_ConfigurationCode);
                                                    Settings.Set(country_id, Constants.Key_SelectedCountry);
                                                    Settings.Set(region_id, Constants.Key_SelectedRegion);
                                                    Settings.Set(building_json, Constants.Key_BuildingData);
                                                    Settings.Set(roomsdata_json, Constants.KeyRoomsDatas);
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                    catch(Exception ex)
                                    {
                                    }
                                    JArray roomsData = (JArray)o["features"];
                                    foreach (JToken roomData in roomsData)
                                    {
                                        ApiResponse<List<RoomData>> result2 = null;
                                        try
                                        {
                                            result2 = JsonConvert.DeserializeObject<ApiResponse<List<RoomData>>>(json, jsonSettings);
                                        }
                                        catch (Exception ex)
                                        {
                                            
                                        }
                                        if (result2 == null || result2.Result == null)
                                        {
                                            return false;
                                        }
                                        else
                                        {
                                            RoomsData roomdata = new RoomsData { Rooms = result2.Result };

                                            try
                                            {
                                                Settings.SetJson(JsonConvert.SerializeObject(roomdata), Constants.KeyRoomsDatas);
                                                return true;
                                            }
                                            catch (Exception ex)
                                            {

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex) { }
            return false;
        }

        /// <summary>
        /// Downloads all rooms of the current configuration, replaces the rooms JSON in Settings
        /// with them and raises the rooms-changed message. An empty list from the server still
        /// replaces the stored rooms.
        /// </summary>
        public async Task<bool> GetRooms()
        {
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                // Only a null token stops the call.
                if (token == null)
                {
                    return false;
                }
                // The configuration id is the only format argument.
                string tempURL = string.Format(Constants.RoomsGetPath, configId) + "?token=" + Settings.GetString(Constants.Key_Token);

                using (var response = await client.GetAsync(tempURL))
                {
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    {
                        string json = reader.ReadToEnd();
                        if (json != null)
                        {
                            // After a renewal the rooms are read from this same reply; the request
                            // is not repeated.
                            if (ResponseHasExpiredToken(json))
                            {
                                if (!await HandleExpiredToken())
                                {
                                    return false;
                                }
                            }

                            var jsonSettings = new JsonSerializerSettings
                            {
                                TraceWriter = null,
                                NullValueHandling = NullValueHandling.Ignore
                            };
                            ApiResponse<List<RoomData>> result = null;
                            try
                            {
                                // Parser exceptions are swallowed, so a malformed body leaves
                                // result null and returns false.
                                result = JsonConvert.DeserializeObject<ApiResponse<List<RoomData>>>(json, jsonSettings);
                            }
                            catch (Exception ex)
                            {
                            }
                            if (result == null || result.Result == null)
                            {
                                return false;
                            }
                            else
                            {
                                // Wrapped in RoomsData so the stored JSON has the shape that
                                // DeleteRadiator, ChangeRadiator and AddRadiatorToRoom read back.
                                RoomsData roomdata = new RoomsData { Rooms = result.Result };

                                try
                                {
                                    // Stored before the message is sent, so listeners read the new
                                    // rooms.
                                    Settings.SetJson(JsonConvert.SerializeObject(roomdata), Constants.KeyRoomsDatas);
                                    App.Current.CALVALIXSendRoomsChangedMessage();
                                    return true;
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex) { }
            // Reached after a failed renewal, a missing result or an exception.
            return false;
        }
        /// <summary>
        /// Retrieves the collections. If position and radiator type are specified, they filter the result
        /// </summary>
        /// <param name="position">h = Horizontal, v = Vertical, e=Empty</param>
        /// <param name="radiatorType">e.g. = w= Walkable, n=Noturbo</param>
        /// <returns></returns>
        public async Task<List<Collection>> GetFilteredCollections(string position, string radiatorType)
        {
            // Any exception, including timeouts, ends in the outer catch and returns null.
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                if (token == null)
                {
                    return null;
                }
                // pos and type are appended as given, so the letter codes reach the server
                // unchanged, and an empty string sends an empty parameter.
                string tempURL = string.Format(Constants.GetCollectionsPath, configId) + "?token=" + Settings.GetString(Constants.Key_Token) + "&pos=" + position + "&type=" + radiatorType;

                using (var response = await client.GetAsync(tempURL))
                {
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    {
                        string json = reader.ReadToEnd();
                        if (json != null)
                        {
                            // After a renewal the list is taken from this same reply; the request
                            // is not repeated.
                            if (ResponseHasExpiredToken(json))
                            {
                                if (!await HandleExpiredToken())
                                {
                                    return null;
                                }
                            }

                            var jsonSettings = new JsonSerializerSettings
                            {
                                TraceWriter = null,
                                NullValueHandling = NullValueHandling.Ignore
                            };
                            ApiResponse<List<Collection>> result = null;
                            try
                            {
                                result = JsonConvert.DeserializeObject<ApiResponse<List<Collection>>>(json, jsonSettings);
                            }
                            catch (Exception ex)
                            {

                            }
                            // A missing result or a parse failure gives null, and the cache is
                            // left as it was.
                            if (result == null || result.Result == null)
                            {
                                return null;
                            }
                            else
                            {
                                try
                                {
                                    // The list is cached under Key_CollectionsData, wrapped in
                                    // CollectionsData, before it is returned; each successful call
                                    // overwrites the previous cache.
                                    Settings.SetJson(JsonConvert.SerializeObject(new CollectionsData { Collections = result.Result }), Constants.Key_CollectionsData);
                                    return result.Result;
                                }
                                catch (Exception ex)
                                {
                                    
                                }
                                // Reached only when writing the cache throws; the fetched list is
                                // then not returned either.
                                return null;
                            }
                        }
                    }
                }

            }
            catch (Exception ex) { }
            return null;
        }
        /// <summary>
        /// Retrieves the collections. If position and radiator type are specified, they filter the result
        /// </summary>
        /// <param name="collectionId"></param>
        /// <param name="filterPosition">h = Horizontal, v = Vertical, e=Empty: default is h, only h and v managed</param>
        /// <param name="filterRadiator">e.g. = w= Walkable, n=Noturbo: default is w, only w, n, x are managed</param>
        /// <returns></returns>
        public async Task<List<ProductFamily>> GetProductFamilies(int collectionId, string filterPosition = "h", string filterRadiator = "w")
        {
            // Any exception, including timeouts, ends in the outer catch and returns null.
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                int configId = Settings.GetInt(Constants.Key_ConfigurationId);
                if (token == null)
                {
                    return null;
                }
                // The configuration id and collection id go into the path, and the filters into
                // the query; with the defaults the URL ends in "&pos=h&type=w".
                string tempURL = string.Format(Constants.GetProductFamiliesPath, configId, collectionId) + "?token=" + Settings.GetString(Constants.Key_Token) + string.Format("&pos={0}&type={1}", filterPosition, filterRadiator);

                using (var response = await client.GetAsync(tempURL))
                {
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    {
                        string json = reader.ReadToEnd();
                        if (json != null)
                        {
                            // After a renewal the families are taken from this same reply; the
                            // request is not repeated.
                            if (ResponseHasExpiredToken(json))
                            {
                                if (!await HandleExpiredToken())
                                {
                                    return null;
                                }
                            }

                            var jsonSettings = new JsonSerializerSettings
                            {
                                TraceWriter = null,
                                NullValueHandling = NullValueHandling.Ignore
                            };
                            ApiResponse<ProductFamilyResponse> result = null;
                            try
                            {
                                result = JsonConvert.DeserializeObject<ApiResponse<ProductFamilyResponse>>(json, jsonSettings);
                            }
                            catch (Exception ex)
                            {
                            }
                            // A missing result or a parse failure gives null.
                            if (result == null || result.Result == null)
                            {
                                return null;
                            }
                            // Only the ProductFamilies list is returned, and it can be null even
                            // when the wrapper was present.
                            return result.Result.ProductFamilies;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Reloads meta data in the current language and stores it on DataService, replacing what
        /// login stored there. It makes no expired-token check.
        /// </summary>
        public async Task<bool> GetMeta()
        {
            try
            {
                if (Settings.GetString(Constants.Key_Token) == null)
                {
                    return false;
                }
                // Language goes into the lang query parameter, ahead of the token.
                string tempURL = Constants.MetaGetPath + "?lang=" + Language + "&token=" + Settings.GetString(Constants.Key_Token);

                using (var response = await client.GetAsync(tempURL))
                {
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    {
                        string json = reader.ReadToEnd();
                        if (json != null)
                        {
                            var jsonSettings = new JsonSerializerSettings
                            {
                                TraceWriter = null,
                                NullValueHandling = NullValueHandling.Ignore
                            };
                            ApiResponse<Meta> result = null;
                            try
                            {
                                // Parser exceptions are swallowed, so a body that does not fit the
                                // model leaves result null.
                                result = JsonConvert.DeserializeObject<ApiResponse<Meta>>(json, jsonSettings);
                            }
                            catch (Exception ex)
                            {

                            }
                            // Only a missing wrapper counts as failure; a wrapper without a result
                            // still sets DataService.Meta to null and returns true.
                            if (result == null)
                            {
                                return false;
                            }
                            DataService.Meta = result.Result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors and timeouts during the request end here as false.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Detects the server's expired-token error: status "error" in any case, together with a
        /// string result containing "token has expired" in any case. Status "Error" with result
        /// "Token has expired" gives true, while status "error" with any other message gives false.
        /// A body that is not JSON, or whose result is not a string, gives false through the catch.
        /// </summary>
        bool ResponseHasExpiredToken(string json)
        {
            if (json == null)
            {
                return false;
            }
            try
            {
                JObject o = JObject.Parse(json);
                // A missing status gives null and false, while a status that is an object or array
                // makes the cast throw into the catch.
                string status = (string)o["status"];
                if (status == null)
                {
                    return false;
                }
                if (status.ToLower().Equals("error"))
                {
                    // The string cast throws when the result is an object or array, which the
                    // catch turns into false.
                    string result = (string)o["result"];
                    if (result != null && result.ToLower().Contains("token has expired"))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex) { }
            return false;
        }
        /// <summary>
        /// True only for a JSON object whose status equals "ok" ignoring case, such as "OK". A
        /// missing status, any other value, or a body that does not parse gives false.
        /// </summary>
        bool ResponseHasStatusOk(string json)
        {
            if (json == null)
            {
                return false;
            }
            try
            {
                JObject o = JObject.Parse(json);
                string status = (string)o["status"];
                if (status == null)
                {
                    return false;
                }
                // "ok " with a trailing space or "okay" both give false, because the whole value
                // must match.
                return status.ToLower().Equals("ok");
            }
            catch (Exception ex) { }
            return false;
        }
        /// <summary>
        /// Shares the current project with the specified user
        /// </summary>
        /// <param name="name"></param>
        /// <param name="email"></param>
        /// <param name="dealerName"></param>
        /// <returns></returns>
        public async Task<bool> Share(string name, string email, string dealerName = null)
        {
            // Any exception, including timeouts, ends in the outer catch and returns false.
            try
            {
                string token = Settings.GetString(Constants.Key_Token);
                int configId = Settings.GetInt(Constants.Key_ConfigurationId);

                if (token == null)
                {
                    return false;
                }
                // The configuration id is the only format argument, so the project shared is the
                // one that is current in Settings.
                string tempURL = string.Format(Constants.Share, configId) + "?token=" + Settings.GetString(Constants.Key_Token);
                // dealer_name is added only when a dealer name is given, while name and mail are
                // always sent.
                var content = dealerName == null ? new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("name", name),
                        new KeyValuePair<string, string>("mail", email)
                    }) :
                    new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("name", name),
                        new KeyValuePair<string, string>("mail", email),
                        new KeyValuePair<string, string>("dealer_name", dealerName)
                    });
                using (var response = await client.PostAsync(tempURL, content))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var responseStream = new StreamReader(stream))
                    {
                        string str = null;
                        try
                        {
                            str = responseStream.ReadToEnd();
                            if (str != null)
                            {
                                // After a renewal the result still comes from this reply; the
                                // share request is not sent again.
                                if (ResponseHasExpiredToken(str))
                                {
                                    if (!await HandleExpiredToken())
                                    {
                                        return false;
                                    }
                                }
                                // Success is the JSON status only; nothing is stored locally.
                                return ResponseHasStatusOk(str);
                            }
                            return false;
                        }
                        catch (Exception ex)
                        { }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Renews the session in two steps that must run in this order. LoginAsync stores a fresh
        /// token, and GetConfigurationWithCode then uses that token to duplicate the configuration
        /// whose code is stored, making the copy current. If login fails, the stored configuration
        /// is left as it was.
        /// </summary>
        private async Task<bool> HandleExpiredToken()
        {
            try
            {
                // LoginAsync does not raise OnLoggedIn, so a renewal stays invisible to its
                // subscribers.
                LoginResult result = await LoginAsync();
                if (result != LoginResult.Succeeded)
                {
                    return false;
                }
                // If this returns null, GetConfigurationWithCode returns false without a request,
                // so renewal fails even though the new token is already stored.
                string configCode = Settings.GetString(Constants.Key_ConfigurationCode);
                // On success the configuration id and code in Settings belong to the new copy, and
                // every following request addresses that copy.
                return await GetConfigurationWithCode(configCode);
            }
            catch (Exception ex)
            {
            }
            // Reached only when an exception escaped the calls above.
            return false;
        }
    }
}
