// Stand-in for the CALVALIX API the configurator talks to (Services/CALVALIX/ApiService.cs), under
// /calvalix/: login with the app's service credentials, the option lists, configurations with
// their codes, location, building, rooms with their heat demand, collections, product families,
// articles, colours, connections, radiators with accessories, and sharing. Every answer is the
// envelope {"status": "ok"|"error", "result": ...}; bodies are form-encoded with "." decimals
// (the duplicate call sends JSON). State is kept in memory, and in a state file when one is named
// (IXDENOR_SERVER_STATE); the catalogue is catalogue.json. Each share e-mail is printed.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace IxdeNor.StandInServer
{
    public class Calvalix
    {
        public const string ApiUser = "app@calvalix.zenmerex.com";
        public const string ApiPassword = "calvalix-mobile-app";
        private const int ServiceUserId = 1;
        private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(8);

        private static readonly JsonSerializerOptions StateJson = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        private readonly CalvalixCatalogue catalogue;
        private readonly string stateFile;
        // One lock for all state: tokens, configurations and shares.
        private readonly object gate = new object();
        private readonly State state = new State();
        private Dictionary<string, DateTime> tokens => state.Tokens;
        private Dictionary<int, Configuration> configurations => state.Configurations;
        private List<object> shares => state.Shares;

        /// <summary>
        /// stateFile: where the state is kept across restarts (read here, written after each
        /// change); null keeps it in memory only.
        /// </summary>
        public Calvalix(CalvalixCatalogue catalogue, string stateFile = null)
        {
            this.catalogue = catalogue;
            this.stateFile = stateFile;
            if (string.IsNullOrEmpty(stateFile))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(stateFile)));
            if (File.Exists(stateFile))
            {
                state = JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), StateJson);
                foreach (var radiator in Radiators())
                {
                    radiator.Family = catalogue.Families.First(f => f.Id == radiator.FamilyId);
                    radiator.Article = radiator.Family.Articles.First(a => a.Code == radiator.ArticleCode);
                }
            }
        }

        /// <summary>
        /// Writes the state file, if there is one; called under the lock after each change.
        /// Radiators are saved by family id and article code.
        /// </summary>
        private void Save()
        {
            if (string.IsNullOrEmpty(stateFile))
            {
                return;
            }
            foreach (var radiator in Radiators())
            {
                (radiator.FamilyId, radiator.ArticleCode) = (radiator.Family.Id, radiator.Article.Code);
            }
            File.WriteAllText(stateFile + ".tmp", JsonSerializer.Serialize(state, StateJson));
            File.Move(stateFile + ".tmp", stateFile, true);
        }

        private IEnumerable<Radiator> Radiators()
        {
            return configurations.Values.SelectMany(c => c.Rooms).SelectMany(r => r.Radiators);
        }

        public void Map(WebApplication app)
        {
            var api = app.MapGroup("/calvalix");
            Handle(api, "POST", "/login", Login, needsToken: false);
            Handle(api, "GET", "/meta", call => Meta());
            Handle(api, "POST", "/configurations", CreateConfiguration);
            Handle(api, "GET", "/configurations", call => configurations.Values.OrderByDescending(c => c.Id)
                .Select(c => new { id = c.Id, language = c.Language, name = c.Name, code = c.Code }));
            Handle(api, "GET", "/configurations/by-code", call =>
            {
                var c = ByCode(call.Query("code"));
                return new { id = c.Id, name = c.Name, code = c.Code, language = c.Language, country = c.Country, region_city = c.Region };
            });
            Handle(api, "POST", "/configurations/duplicate", Duplicate);
            Handle(api, "POST", "/configurations/{config:int}/location", PostLocation);
            Handle(api, "POST", "/configurations/{config:int}/building", PostBuilding);
            Handle(api, "GET", "/configurations/{config:int}/rooms", call =>
            {
                var configuration = Config(call);
                return configuration.Rooms.Select(r => RoomJson(call, configuration, r));
            });
            Handle(api, "POST", "/configurations/{config:int}/rooms", PostRoom);
            Handle(api, "PUT", "/configurations/{config:int}/rooms/{room:int}", PutRoom);
            Handle(api, "DELETE", "/configurations/{config:int}/rooms/{room:int}", DeleteRoom);
            Handle(api, "POST", "/configurations/{config:int}/rooms/{room:int}/collections", AddCollectionsToRoom);
            Handle(api, "GET", "/configurations/{config:int}/collections", GetCollections);
            Handle(api, "GET", "/configurations/{config:int}/collections/{collection:int}/product-families", GetProductFamilies);
            Handle(api, "GET", "/configurations/{config:int}/product-families/{family:int}/rooms/{room:int}/articles", GetArticles);
            Handle(api, "GET", "/configurations/{config:int}/product-families/{family:int}/options", GetOptions);
            Handle(api, "POST", "/configurations/{config:int}/rooms/{room:int}/radiators", AddRadiator);
            Handle(api, "PUT", "/configurations/{config:int}/rooms/{room:int}/radiators/{radiator:int}", ChangeRadiator);
            Handle(api, "DELETE", "/configurations/{config:int}/rooms/{room:int}/radiators/{radiator:int}", DeleteRadiator);
            Handle(api, "POST", "/configurations/{config:int}/share", Share);

            // For tests: the messages that sharing would have sent.
            app.MapGet("/_admin/shares", () =>
            {
                lock (gate)
                {
                    return Results.Json(shares.ToList());
                }
            });
        }

        private void Handle(RouteGroupBuilder api, string method, string pattern, Func<Call, object> handler, bool needsToken = true)
        {
            api.MapMethods(pattern, new[] { method }, async (HttpContext context) =>
            {
                var call = new Call(context);
                try
                {
                    if (context.Request.HasFormContentType)
                    {
                        call.Form = await context.Request.ReadFormAsync();
                    }
                    else if (context.Request.HasJsonContentType())
                    {
                        call.Body = await JsonNode.ParseAsync(context.Request.Body);
                    }
                }
                catch (Exception exception) when (exception is JsonException || exception is InvalidDataException)
                {
                    return Envelope("error", "unreadable body: " + exception.Message, 400);
                }
                lock (gate)
                {
                    try
                    {
                        if (needsToken)
                        {
                            CheckToken(call.Query("token"));
                        }
                        // Serialised here, under the lock: the results are lazy views of the state.
                        var result = JsonSerializer.SerializeToNode(handler(call));
                        if (method != "GET")
                        {
                            Save();
                        }
                        return Envelope("ok", result, 200);
                    }
                    catch (ApiError error)
                    {
                        return Envelope("error", error.Message, error.StatusCode);
                    }
                }
            });
        }

        private static IResult Envelope(string status, object result, int statusCode)
        {
            return Results.Json(new { status, result }, statusCode: statusCode);
        }

        private void CheckToken(string token)
        {
            if (string.IsNullOrEmpty(token) || !tokens.TryGetValue(token, out DateTime expires))
            {
                throw new ApiError("invalid token", 401);
            }
            if (expires <= DateTime.UtcNow)
            {
                throw new ApiError("token has expired", 401);
            }
        }

        private object Login(Call call)
        {
            if (call.Text("email") != ApiUser || call.Text("password") != ApiPassword)
            {
                throw new ApiError("wrong e-mail or password", 401);
            }
            string token = RandomNumberGenerator.GetHexString(40, true);
            tokens[token] = DateTime.UtcNow + TokenLifetime;
            return new { id = ServiceUserId, token, options = Meta() };
        }

        /// <summary>
        /// The option lists ({key, value}); the last entry of insulation, windows_frame,
        /// windows_glass and heating_regime is the custom-values option. Texts are English
        /// whatever the language asked for.
        /// </summary>
        private object Meta()
        {
            return new
            {
                building = new
                {
                    countries = catalogue.Countries.Select(c => new { key = c.Key, value = c.Value, regions = c.Regions.Select(KeyValue) }),
                    insulation = catalogue.Insulation.Select(KeyValue),
                    windows_frame = catalogue.WindowsFrame.Select(KeyValue),
                    windows_glass = catalogue.WindowsGlass.Select(KeyValue),
                    ventilation = catalogue.Ventilation.Select(KeyValue),
                    heating_regime = catalogue.HeatingRegime.Select(KeyValue)
                },
                room = new
                {
                    room_type = catalogue.RoomType.Select(KeyValue),
                    above_room = catalogue.AboveRoom.Select(KeyValue),
                    below_room = catalogue.BelowRoom.Select(KeyValue)
                }
            };
        }

        private static object KeyValue(Option option)
        {
            return new { key = option.Key, value = option.Value };
        }

        private object CreateConfiguration(Call call)
        {
            string name = call.Text("name");
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ApiError("name is required");
            }
            var configuration = new Configuration { Id = state.NextConfigurationId++, Code = NewCode(), Name = name, Language = call.Text("language") ?? "en" };
            configurations[configuration.Id] = configuration;
            return new { id = configuration.Id, code = configuration.Code, name = configuration.Name };
        }

        /// <summary>
        /// Ten characters A-Z and 0-9, unique among the configurations.
        /// </summary>
        private string NewCode()
        {
            string code;
            do
            {
                code = RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 10);
            }
            while (configurations.Values.Any(c => c.Code == code));
            return code;
        }

        /// <summary>
        /// Codes are matched without their dashes and case: the app sends "ABC-123-DEFG".
        /// </summary>
        private Configuration ByCode(string code)
        {
            string plain = new string((code ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            return configurations.Values.FirstOrDefault(c => c.Code == plain) ?? throw new ApiError("no configuration with code " + code, 404);
        }

        /// <summary>
        /// A deep copy of the configuration with the given code, under a new id and code (and the
        /// given name); its rooms, radiators and accessories get new ids, so the two never share
        /// anything.
        /// </summary>
        private object Duplicate(Call call)
        {
            var source = ByCode((string)call.Body?["code"]);
            string name = (string)call.Body?["name"];
            var copy = new Configuration
            {
                Id = state.NextConfigurationId++,
                Code = NewCode(),
                Name = string.IsNullOrEmpty(name) ? source.Name : name,
                Language = source.Language,
                Country = source.Country,
                Region = source.Region,
                Building = source.Building?.Copy()
            };
            foreach (var room in source.Rooms)
            {
                var roomCopy = new Room { Id = state.NextRoomId++, Collections = room.Collections.ToList() };
                roomCopy.SetFrom(room);
                roomCopy.HeatDemand = room.HeatDemand;
                foreach (var radiator in room.Radiators)
                {
                    roomCopy.Radiators.Add(new Radiator
                    {
                        Id = state.NextRadiatorId++,
                        Family = radiator.Family,
                        Article = radiator.Article,
                        ColorCode = radiator.ColorCode,
                        ConnectionCode = radiator.ConnectionCode,
                        Power = radiator.Power,
                        Accessories = radiator.Accessories.Select(a => new Accessory { Id = state.NextAccessoryId++, Definition = a.Definition }).ToList()
                    });
                }
                copy.Rooms.Add(roomCopy);
            }
            configurations[copy.Id] = copy;

            var building = BuildingJson(copy.Building ?? new Building());
            building["country"] = copy.Country;
            building["region_city"] = copy.Region;
            return new { id = copy.Id, name = copy.Name, code = copy.Code, building, rooms = copy.Rooms.Select(r => RoomJson(call, copy, r)) };
        }

        private Configuration Config(Call call)
        {
            return configurations.TryGetValue(call.Route("config"), out var configuration) ? configuration : throw new ApiError("unknown configuration", 404);
        }

        private static Room RoomOf(Configuration configuration, int id)
        {
            return configuration.Rooms.FirstOrDefault(r => r.Id == id) ?? throw new ApiError("unknown room " + id, 404);
        }

        private static Option Find(List<Option> options, int key, string field)
        {
            return options.FirstOrDefault(o => o.Key == key) ?? throw new ApiError("unknown " + field + " " + key);
        }

        /// <summary>
        /// region is 0 for a country without regions, else one of the country's regions.
        /// </summary>
        private object PostLocation(Call call)
        {
            var configuration = Config(call);
            var country = Find(catalogue.Countries, call.Int("country"), "country");
            int region = call.Int("region");
            if (country.Regions.Count > 0 ? !country.Regions.Any(r => r.Key == region) : region != 0)
            {
                throw new ApiError("unknown region " + region + " for country " + country.Key);
            }
            configuration.Country = country.Key;
            configuration.Region = region;
            Recompute(configuration);
            return new { country = configuration.Country, region = configuration.Region };
        }

        /// <summary>
        /// A preset (any entry but the last) brings its own figures; the custom-values entry takes
        /// the sent ones. The answer is the building as kept, presets' figures filled in.
        /// </summary>
        private object PostBuilding(Call call)
        {
            var configuration = Config(call);
            var insulation = Find(catalogue.Insulation, call.Int("insulation"), "insulation");
            var frame = Find(catalogue.WindowsFrame, call.Int("windows_frame"), "windows_frame");
            var glass = Find(catalogue.WindowsGlass, call.Int("windows_glass"), "windows_glass");
            var ventilation = Find(catalogue.Ventilation, call.Int("ventilation"), "ventilation");
            var regime = Find(catalogue.HeatingRegime, call.Int("heating_regime"), "heating_regime");

            var building = new Building { Insulation = insulation.Key, WindowsFrame = frame.Key, WindowsGlass = glass.Key, Ventilation = ventilation.Key, HeatingRegime = regime.Key };
            if (insulation == catalogue.Insulation.Last())
            {
                (building.WallThickness, building.WallLambda) = (call.Int("ins_wall_thickness", 0), call.Number("ins_wall_lambda", 0.0001));
                (building.VbgThickness, building.VbgLambda) = (call.Int("ins_vbg_thickness", 0), call.Number("ins_vbg_lambda", 0.0001));
                (building.VbkThickness, building.VbkLambda) = (call.Int("ins_vbk_thickness", 0), call.Number("ins_vbk_lambda", 0.0001));
                (building.RoofThickness, building.RoofLambda) = (call.Int("ins_roof_thickness", 0), call.Number("ins_roof_lambda", 0.0001));
            }
            else
            {
                (building.WallThickness, building.WallLambda) = ((int)insulation.Wall[0], insulation.Wall[1]);
                (building.VbgThickness, building.VbgLambda) = ((int)insulation.Vbg[0], insulation.Vbg[1]);
                (building.VbkThickness, building.VbkLambda) = ((int)insulation.Vbk[0], insulation.Vbk[1]);
                (building.RoofThickness, building.RoofLambda) = ((int)insulation.Roof[0], insulation.Roof[1]);
            }
            building.Uf = frame == catalogue.WindowsFrame.Last() ? call.Number("windows_frame_uf", 0.0001) : frame.Uf;
            building.Ug = glass == catalogue.WindowsGlass.Last() ? call.Number("windows_glass_ug", 0.0001) : glass.Ug;
            if (regime == catalogue.HeatingRegime.Last())
            {
                building.Departure = call.Int("departure_temperature", 1);
                building.Return = call.Int("return_temperature", 1);
                if (building.Departure <= building.Return)
                {
                    throw new ApiError("departure_temperature must be above return_temperature");
                }
            }
            else
            {
                (building.Departure, building.Return) = (regime.Departure, regime.Return);
            }
            configuration.Building = building;
            Recompute(configuration);
            return BuildingJson(building);
        }

        private static Dictionary<string, object> BuildingJson(Building b)
        {
            return new Dictionary<string, object>
            {
                ["insulation"] = b.Insulation,
                ["ins_wall_thickness"] = b.WallThickness,
                ["ins_wall_lambda"] = b.WallLambda,
                ["ins_vbg_thickness"] = b.VbgThickness,
                ["ins_vbg_lambda"] = b.VbgLambda,
                ["ins_vbk_thickness"] = b.VbkThickness,
                ["ins_vbk_lambda"] = b.VbkLambda,
                ["ins_roof_thickness"] = b.RoofThickness,
                ["ins_roof_lambda"] = b.RoofLambda,
                ["windows_frame"] = b.WindowsFrame,
                ["windows_frame_uf"] = b.Uf,
                ["windows_glass"] = b.WindowsGlass,
                ["windows_glass_ug"] = b.Ug,
                ["ventilation"] = b.Ventilation,
                ["heating_regime"] = b.HeatingRegime,
                ["departure_temperature"] = b.Departure,
                ["return_temperature"] = b.Return
            };
        }

        /// <summary>
        /// Reads a room's form: name, room_type, above_room, below_room, surface, height,
        /// length_outside_wall, windows and surface_window_1..10 (a missing one is 0).
        /// </summary>
        private Room ReadRoom(Call call)
        {
            var room = new Room
            {
                Name = call.Text("name"),
                RoomType = Find(catalogue.RoomType, call.Int("room_type"), "room_type").Key,
                AboveRoom = Find(catalogue.AboveRoom, call.Int("above_room"), "above_room").Key,
                BelowRoom = Find(catalogue.BelowRoom, call.Int("below_room"), "below_room").Key,
                Surface = call.Number("surface", 0.01),
                Height = call.Number("height", 0.01),
                LengthOutsideWall = call.Number("length_outside_wall", 0),
                Windows = call.Int("windows", 0)
            };
            if (string.IsNullOrWhiteSpace(room.Name))
            {
                throw new ApiError("name is required");
            }
            for (int i = 0; i < room.WindowSurfaces.Length; i++)
            {
                string field = "surface_window_" + (i + 1);
                room.WindowSurfaces[i] = string.IsNullOrEmpty(call.Text(field)) ? 0 : call.Number(field, 0);
            }
            return room;
        }

        private object PostRoom(Call call)
        {
            var configuration = Config(call);
            var room = ReadRoom(call);
            room.Id = state.NextRoomId++;
            configuration.Rooms.Add(room);
            Recompute(configuration);
            return RoomJson(call, configuration, room);
        }

        private object PutRoom(Call call)
        {
            var configuration = Config(call);
            var room = RoomOf(configuration, call.Route("room"));
            room.SetFrom(ReadRoom(call));
            Recompute(configuration);
            return RoomJson(call, configuration, room);
        }

        private object DeleteRoom(Call call)
        {
            var configuration = Config(call);
            var room = RoomOf(configuration, call.Route("room"));
            configuration.Rooms.Remove(room);
            return new { id = room.Id };
        }

        /// <summary>
        /// Product families offered in the configuration's country (all before a location is
        /// set), narrowed to pos h|v and type w|e|m; any other value of either does not filter.
        /// </summary>
        private IEnumerable<FamilyDef> Families(Configuration configuration, string pos, string type)
        {
            string market = catalogue.Countries.FirstOrDefault(c => c.Key == configuration.Country)?.Market;
            return catalogue.Families.Where(f => (market == null || f.Markets.Contains(market))
                && (pos != "h" && pos != "v" || f.Positioning == pos)
                && (type != "w" && type != "e" && type != "m" || f.Type == type));
        }

        private object CollectionJson(Call call, CollectionDef collection, int familyAmount, bool selected)
        {
            return new { id = collection.Id, name = collection.Name, image_path = StandInServer.ImageUrl(call.Context, collection.Image), family_amount = familyAmount, selected };
        }

        /// <summary>
        /// The collections that have families left after the filters, with how many.
        /// </summary>
        private object GetCollections(Call call)
        {
            var families = Families(Config(call), call.Query("pos"), call.Query("type")).ToList();
            return catalogue.Collections
                .Select(c => (collection: c, amount: families.Count(f => f.Collection == c.Id)))
                .Where(x => x.amount > 0)
                .Select(x => CollectionJson(call, x.collection, x.amount, false));
        }

        private CollectionDef Collection(int id)
        {
            return catalogue.Collections.FirstOrDefault(c => c.Id == id) ?? throw new ApiError("unknown collection " + id, 404);
        }

        private FamilyDef Family(int id)
        {
            return catalogue.Families.FirstOrDefault(f => f.Id == id) ?? throw new ApiError("unknown product family " + id, 404);
        }

        private object GetProductFamilies(Call call)
        {
            var collection = Collection(call.Route("collection"));
            var families = Families(Config(call), call.Query("pos"), call.Query("type")).Where(f => f.Collection == collection.Id);
            return new
            {
                id = collection.Id,
                name = collection.Name,
                image_path = StandInServer.ImageUrl(call.Context, collection.Image),
                product_families = families.Select(f => new
                {
                    id = f.Id,
                    product_families = f.Collection,
                    family_code = f.FamilyCode,
                    brand_code = f.BrandCode,
                    name = f.Name,
                    positioning = f.Positioning,
                    type = f.Type,
                    min_power = f.Articles.Min(a => a.Power),
                    max_power = f.Articles.Max(a => a.Power),
                    be = Sold(f, "be"),
                    nl = Sold(f, "nl"),
                    de = Sold(f, "de"),
                    fr = Sold(f, "fr"),
                    uk = Sold(f, "uk"),
                    it = Sold(f, "it"),
                    dk = Sold(f, "dk"),
                    pl = Sold(f, "pl"),
                    image_path_small = StandInServer.ImageUrl(call.Context, f.Image)
                })
            };
        }

        private static int Sold(FamilyDef family, string market)
        {
            return family.Markets.Contains(market) ? 1 : 0;
        }

        /// <summary>
        /// The family's articles with their output in this room (heating regime and room
        /// temperature), offered against the room's heat demand: first those that cover it,
        /// smallest first, then the others, largest first.
        /// </summary>
        private object GetArticles(Call call)
        {
            var configuration = Config(call);
            var family = Family(call.Route("family"));
            var room = RoomOf(configuration, call.Route("room"));
            var offered = family.Articles.Select(a => (article: a, power: Output(configuration, room, family, a))).ToList();
            return offered.Where(x => x.power >= room.HeatDemand).OrderBy(x => x.power)
                .Concat(offered.Where(x => x.power < room.HeatDemand).OrderByDescending(x => x.power))
                .Select(x => new { brand = family.Brand, product_family = family.Id, height = x.article.Height, width = x.article.Width, power = x.power, link = x.article.Code });
        }

        private object GetOptions(Call call)
        {
            var family = Family(call.Route("family"));
            return new
            {
                colors = family.Colors.Select((code, i) =>
                {
                    var colour = catalogue.Colors.First(c => c.Code == code);
                    return new { id = family.Id * 100 + i + 1, product_family = family.Id, color_code = code, image_path = StandInServer.ImageUrl(call.Context, colour.Image), color_name = colour.Name };
                }),
                connections = family.Connections.Select((code, i) => new
                {
                    id = family.Id * 100 + i + 1,
                    product_family_id = family.Id,
                    connection_code = code,
                    image_path = StandInServer.ImageUrl(call.Context, catalogue.Connections.First(c => c.Code == code).Image)
                })
            };
        }

        /// <summary>
        /// Adds the article "code" to the room; its power is the article's output in this room
        /// (the sent "power" is not taken on trust). Answers the room.
        /// </summary>
        private object AddRadiator(Call call)
        {
            var configuration = Config(call);
            var room = RoomOf(configuration, call.Route("room"));
            string code = call.Text("code");
            var family = catalogue.Families.FirstOrDefault(f => f.Articles.Any(a => a.Code == code)) ?? throw new ApiError("unknown article " + code);
            var radiator = new Radiator { Id = state.NextRadiatorId++, Family = family, Article = family.Articles.First(a => a.Code == code) };
            SetOptions(radiator, call.Text("color"), call.Text("connection"));
            room.Radiators.Add(radiator);
            Recompute(configuration);
            return RoomJson(call, configuration, room);
        }

        private object ChangeRadiator(Call call)
        {
            var configuration = Config(call);
            var room = RoomOf(configuration, call.Route("room"));
            SetOptions(RadiatorOf(room, call.Route("radiator")), call.Text("color"), call.Text("connection"));
            return RoomJson(call, configuration, room);
        }

        private object DeleteRadiator(Call call)
        {
            var configuration = Config(call);
            var room = RoomOf(configuration, call.Route("room"));
            room.Radiators.Remove(RadiatorOf(room, call.Route("radiator")));
            return RoomJson(call, configuration, room);
        }

        private static Radiator RadiatorOf(Room room, int id)
        {
            return room.Radiators.FirstOrDefault(r => r.Id == id) ?? throw new ApiError("unknown radiator " + id, 404);
        }

        /// <summary>
        /// Colour and connection must be the family's ("0000" only for a family without
        /// connections). The accessories are the family's plus the connection's.
        /// </summary>
        private void SetOptions(Radiator radiator, string colour, string connection)
        {
            var family = radiator.Family;
            if (!family.Colors.Contains(colour))
            {
                throw new ApiError("colour " + colour + " is not offered for " + family.Name);
            }
            if (family.Connections.Count > 0 ? !family.Connections.Contains(connection) : connection != "0000")
            {
                throw new ApiError("connection " + connection + " is not offered for " + family.Name);
            }
            if (radiator.ConnectionCode != connection)
            {
                var definitions = family.Accessories.Concat(catalogue.Connections.FirstOrDefault(c => c.Code == connection)?.Accessories ?? new List<AccessoryDef>());
                radiator.Accessories = definitions.Select(d => new Accessory { Id = state.NextAccessoryId++, Definition = d }).ToList();
            }
            radiator.ColorCode = colour;
            radiator.ConnectionCode = connection;
        }

        /// <summary>
        /// collection_ids ("4,7,9", or empty for none) become the room's collections; answers them.
        /// </summary>
        private object AddCollectionsToRoom(Call call)
        {
            var configuration = Config(call);
            var room = RoomOf(configuration, call.Route("room"));
            var ids = (call.Text("collection_ids") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(id => int.TryParse(id, out int value) ? Collection(value).Id : throw new ApiError("collection_ids: " + id + " is not a number"));
            room.Collections = ids.Distinct().ToList();
            return RoomCollections(configuration, room).Select(x => new
            {
                id = x.collection.Id,
                name = x.collection.Name,
                image_path = StandInServer.ImageUrl(call.Context, x.collection.Image),
                family_amount = x.amount
            });
        }

        private IEnumerable<(CollectionDef collection, int amount)> RoomCollections(Configuration configuration, Room room)
        {
            var families = Families(configuration, null, null).ToList();
            return room.Collections.Select(id => (Collection(id), families.Count(f => f.Collection == id)));
        }

        /// <summary>
        /// Keeps the message sharing would send (name, mail, optional dealer_name) with the
        /// configuration's code, and prints it; GET /_admin/shares lists them.
        /// </summary>
        private object Share(Call call)
        {
            var configuration = Config(call);
            string name = call.Text("name");
            string mail = call.Text("mail");
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(mail) || !mail.Contains('@'))
            {
                throw new ApiError("name and mail are required");
            }
            var lines = configuration.Rooms.Select(r => $"- {r.Name}: heat demand {r.HeatDemand} W, radiators {r.Radiators.Sum(x => x.Power)} W");
            var message = new
            {
                configuration_id = configuration.Id,
                code = configuration.Code,
                name,
                mail,
                dealer_name = call.Text("dealer_name"),
                subject = "Your radiator plan " + configuration.Name,
                body = $"Dear {name},\n\nyour radiator plan \"{configuration.Name}\" can be opened with code {configuration.Code}.\n" + string.Join("\n", lines) + "\n",
                sent_at = DateTime.UtcNow.ToString("o")
            };
            shares.Add(message);
            Console.WriteLine($"Share e-mail to {mail}\nSubject: {message.subject}\n\n{message.body}");
            return message;
        }

        private object RoomJson(Call call, Configuration configuration, Room room)
        {
            var json = new Dictionary<string, object>
            {
                ["id"] = room.Id,
                ["name"] = room.Name,
                ["room_type"] = room.RoomType,
                ["above_room"] = room.AboveRoom,
                ["below_room"] = room.BelowRoom,
                ["surface"] = room.Surface,
                ["height"] = room.Height,
                ["length_outside_wall"] = room.LengthOutsideWall,
                ["windows"] = room.Windows
            };
            for (int i = 0; i < room.WindowSurfaces.Length; i++)
            {
                json["surface_window_" + (i + 1)] = room.WindowSurfaces[i];
            }
            json["heat_demand"] = room.HeatDemand;
            json["radiators"] = room.Radiators.Select(r => new
            {
                id = r.Id,
                room_id = room.Id,
                accessories = r.Accessories.Select(a => new { id = a.Id, radiator_id = r.Id, description = a.Definition.Description, article_number = a.Definition.ArticleNumber }),
                product_family_id = r.Family.Id,
                article_number = r.Article.Code,
                brand_code = r.Family.BrandCode,
                product_width = r.Article.Width,
                product_height = r.Article.Height,
                product_depth = r.Family.Depth,
                power = r.Power,
                color_code = r.ColorCode,
                connection_code = r.ConnectionCode,
                ean = r.Article.Ean,
                description = $"{r.Family.Name} {r.Article.Height} x {r.Article.Width}",
                package_weight = r.Article.Weight,
                package_width = r.Article.Width + r.Family.PackageMargin,
                package_height = r.Article.Height + r.Family.PackageMargin
            });
            json["collections"] = RoomCollections(configuration, room).Select(x => CollectionJson(call, x.collection, x.amount, true));
            return json;
        }

        /// <summary>
        /// Heat demands and radiator outputs follow location, building and rooms.
        /// </summary>
        private void Recompute(Configuration configuration)
        {
            foreach (var room in configuration.Rooms)
            {
                room.HeatDemand = HeatDemand(configuration, room);
                foreach (var radiator in room.Radiators)
                {
                    radiator.Power = Output(configuration, room, radiator.Family, radiator.Article);
                }
            }
        }

        /// <summary>
        /// Steady-state design heat loss of a room in W, 0 until location and building are known:
        /// (transmission + ventilation) x (room temperature - region's design outdoor temperature).
        /// Transmission: outside wall (length x height less windows) with U = 1 / (R of the bare
        /// wall + thickness / lambda), windows with Uw = (1 - f) Ug + f Uf (f the frame share),
        /// ceiling and floor (surface) with the roof, VBG or VBK U times the factor of the space
        /// above or below (0 for a heated room). Ventilation: 0.34 Wh/m³K x air changes x volume.
        /// </summary>
        private int HeatDemand(Configuration configuration, Room room)
        {
            var country = catalogue.Countries.FirstOrDefault(c => c.Key == configuration.Country);
            var b = configuration.Building;
            if (country == null || b == null)
            {
                return 0;
            }
            double outside = country.Regions.FirstOrDefault(r => r.Key == configuration.Region)?.DesignTemp ?? country.DesignTemp;
            double inside = Find(catalogue.RoomType, room.RoomType, "room_type").IndoorTemp;
            double grossWall = room.LengthOutsideWall * room.Height;
            double windows = Math.Min(room.WindowSurfaces.Sum(), grossWall);
            double uWindow = (1 - catalogue.FrameShare) * b.Ug + catalogue.FrameShare * b.Uf;
            double transmission = (grossWall - windows) * U("wall", b) + windows * uWindow
                + room.Surface * Adjacent(catalogue.AboveRoom, room.AboveRoom, b)
                + room.Surface * Adjacent(catalogue.BelowRoom, room.BelowRoom, b);
            double ventilation = 0.34 * Find(catalogue.Ventilation, b.Ventilation, "ventilation").Ach * room.Surface * room.Height;
            return (int)Math.Round(Math.Max(0, (transmission + ventilation) * (inside - outside)));
        }

        private double Adjacent(List<Option> options, int key, Building building)
        {
            var option = Find(options, key, "room");
            return string.IsNullOrEmpty(option.Element) ? 0 : option.B * U(option.Element, building);
        }

        private double U(string element, Building b)
        {
            (int thickness, double lambda) = element switch
            {
                "wall" => (b.WallThickness, b.WallLambda),
                "vbg" => (b.VbgThickness, b.VbgLambda),
                "vbk" => (b.VbkThickness, b.VbkLambda),
                _ => (b.RoofThickness, b.RoofLambda)
            };
            return 1 / (catalogue.BaseResistance[element] + (lambda > 0 ? thickness / 100.0 / lambda : 0));
        }

        /// <summary>
        /// An article's output in W in this room: electric ones give their rating; water and mixed
        /// ones nominal x (excess temperature / 50 K)^n, the excess being the mean of departure and
        /// return less the room temperature (nominal until the building is known).
        /// </summary>
        private int Output(Configuration configuration, Room room, FamilyDef family, ArticleDef article)
        {
            var b = configuration.Building;
            if (family.Type == "e" || b == null)
            {
                return article.Power;
            }
            double excess = (b.Departure + b.Return) / 2.0 - Find(catalogue.RoomType, room.RoomType, "room_type").IndoorTemp;
            return excess <= 0 ? 0 : (int)Math.Round(article.Power * Math.Pow(excess / 50, family.Exponent));
        }

        private class ApiError : Exception
        {
            public int StatusCode { get; }

            public ApiError(string message, int statusCode = 400) : base(message)
            {
                StatusCode = statusCode;
            }
        }

        /// <summary>
        /// One request: route values, query, and the form or JSON body.
        /// </summary>
        private class Call
        {
            public HttpContext Context { get; }
            public IFormCollection Form { get; set; } = FormCollection.Empty;
            public JsonNode Body { get; set; }

            public Call(HttpContext context)
            {
                Context = context;
            }

            public int Route(string name)
            {
                return int.Parse((string)Context.Request.RouteValues[name], CultureInfo.InvariantCulture);
            }

            public string Query(string name)
            {
                return Context.Request.Query[name];
            }

            public string Text(string name)
            {
                return Form.TryGetValue(name, out var value) ? (string)value : null;
            }

            public int Int(string name, int minimum = int.MinValue)
            {
                if (!int.TryParse(Text(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
                {
                    throw new ApiError(name + " must be a whole number");
                }
                return value >= minimum ? value : throw new ApiError(name + " must be at least " + minimum);
            }

            public double Number(string name, double minimum)
            {
                if (!double.TryParse(Text(name), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) || double.IsNaN(value) || double.IsInfinity(value))
                {
                    throw new ApiError(name + " must be a number with a \".\" decimal point");
                }
                return value >= minimum ? value : throw new ApiError(name + " must be at least " + minimum.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// All that the API keeps; the state file holds it as JSON.
        /// </summary>
        private class State
        {
            public Dictionary<string, DateTime> Tokens = new Dictionary<string, DateTime>();
            public Dictionary<int, Configuration> Configurations = new Dictionary<int, Configuration>();
            public List<object> Shares = new List<object>();
            public int NextConfigurationId = 1001;
            public int NextRoomId = 1;
            public int NextRadiatorId = 1;
            public int NextAccessoryId = 1;
        }

        private class Configuration
        {
            public int Id;
            public string Code;
            public string Name;
            public string Language;
            public int Country;
            public int Region;
            public Building Building;
            public List<Room> Rooms = new List<Room>();
        }

        private class Building
        {
            public int Insulation, WallThickness, VbgThickness, VbkThickness, RoofThickness;
            public double WallLambda, VbgLambda, VbkLambda, RoofLambda;
            public int WindowsFrame, WindowsGlass, Ventilation, HeatingRegime, Departure, Return;
            public double Uf, Ug;

            public Building Copy()
            {
                return (Building)MemberwiseClone();
            }
        }

        private class Room
        {
            public int Id;
            public string Name;
            public int RoomType, AboveRoom, BelowRoom, Windows;
            public double Surface, Height, LengthOutsideWall;
            public double[] WindowSurfaces = new double[10];
            public int HeatDemand;
            public List<Radiator> Radiators = new List<Radiator>();
            public List<int> Collections = new List<int>();

            /// <summary>
            /// Takes the form's fields; id, radiators and collections stay.
            /// </summary>
            public void SetFrom(Room other)
            {
                (Name, RoomType, AboveRoom, BelowRoom, Windows) = (other.Name, other.RoomType, other.AboveRoom, other.BelowRoom, other.Windows);
                (Surface, Height, LengthOutsideWall) = (other.Surface, other.Height, other.LengthOutsideWall);
                WindowSurfaces = other.WindowSurfaces.ToArray();
            }
        }

        private class Radiator
        {
            public int Id;
            [JsonIgnore] public FamilyDef Family;
            [JsonIgnore] public ArticleDef Article;
            public int FamilyId;
            public string ArticleCode;
            public string ColorCode;
            public string ConnectionCode;
            public int Power;
            public List<Accessory> Accessories = new List<Accessory>();
        }

        private class Accessory
        {
            public int Id;
            public AccessoryDef Definition;
        }
    }
}
