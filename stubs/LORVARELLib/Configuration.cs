// Replaces the maker's helper library com.beltelor.LORVARELLib.Configuration (Config, Config.Parser
// and its combinators): typed parsers over JSON read with System.Text.Json.
using System;
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Nodes;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Configuration {
  public static class Config {
    /// <summary>Reads an A from the JSON node found at path, or says why it can't.</summary>
    public delegate Either<string, A> Parser<A>(string path, JsonNode node);

    /// <summary>Parses json text with the parser.</summary>
    public static Either<string, A> parseJson<A>(string json, Parser<A> parser) {
      JsonNode node;
      try { node = JsonNode.Parse(json); }
      catch (JsonException e) { return Either<string, A>.Left($"invalid JSON: {e.Message}"); }
      return parser("", node);
    }

    public static readonly Parser<JsonObject> configParser = (path, node) =>
      node is JsonObject o ? Either<string, JsonObject>.Right(o) : fail<JsonObject>(path, "an object", node);

    /// <summary>Parses the field `key` of an object with the parser.</summary>
    public static Parser<A> configPathedParser<A>(string key, Parser<A> parser) => (path, node) => {
      var p = path == "" ? key : $"{path}.{key}";
      if (!(node is JsonObject o)) return fail<A>(path, "an object", node);
      if (!o.TryGetPropertyValue(key, out var child) || child == null)
        return Either<string, A>.Left($"{p}: missing");
      return parser(p, child);
    };

    public static Parser<ImmutableArray<A>> arrayParser<A>(Parser<A> parser) => (path, node) => {
      if (!(node is JsonArray arr)) return fail<ImmutableArray<A>>(path, "an array", node);
      var b = ImmutableArray.CreateBuilder<A>(arr.Count);
      for (var i = 0; i < arr.Count; i++) {
        var e = parser($"{path}[{i}]", arr[i]);
        if (e.isLeft) return Either<string, ImmutableArray<A>>.Left(e.leftValue.get);
        b.Add(e.rightValue.get);
      }
      return Either<string, ImmutableArray<A>>.Right(b.MoveToImmutable());
    };

    public static readonly Parser<string> stringParser = value<string>("a string");
    public static readonly Parser<bool> boolParser = value<bool>("a boolean");
    public static readonly Parser<int> intParser = value<int>("an integer");
    public static readonly Parser<uint> uintParser = value<uint>("a non-negative integer");
    public static readonly Parser<float> floatParser = value<float>("a number");
    /// <summary>A number of seconds.</summary>
    public static readonly Parser<Duration> durationParser = floatParser.map((_, s) => Duration.fromSeconds(s));

    static Parser<A> value<A>(string what) => (path, node) =>
      node is JsonValue v && v.TryGetValue(out A a) ? Either<string, A>.Right(a) : fail<A>(path, what, node);

    static Either<string, A> fail<A>(string path, string expected, JsonNode node) =>
      Either<string, A>.Left($"{(path == "" ? "" : path + ": ")}expected {expected}, got {node?.ToJsonString() ?? "null"}");
  }

  public static class ConfigParserExts {
    public static Config.Parser<B> map<A, B>(this Config.Parser<A> p, Fn<string, A, B> f) =>
      (path, node) => p(path, node).map(a => f(path, a));

    /// <summary>Both parsers on the same node; fails if either fails.</summary>
    public static Config.Parser<Tpl<A, B>> and<A, B>(this Config.Parser<A> pa, Config.Parser<B> pb) =>
      (path, node) => pa(path, node).flatMap(a => pb(path, node).map(b => F.t(a, b)));

    /// <summary>Like map; an exception thrown by f becomes a parse error.</summary>
    public static Config.Parser<B> flatMapTry<A, B>(this Config.Parser<A> p, Fn<string, A, B> f) =>
      (path, node) => p(path, node).flatMap(a => {
        try { return Either<string, B>.Right(f(path, a)); }
        catch (Exception e) { return Either<string, B>.Left(path == "" ? e.Message : $"{path}: {e.Message}"); }
      });
  }
}
