using System;
using System.Collections.Immutable;
using System.Text.Json.Nodes;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Configuration {
  /// <summary>
  /// Reads the fields of one config object; a missing or wrong field throws, which the parser
  /// made by obj() turns into a parse error.
  /// </summary>
  public class CfgReader {
    readonly string path;
    readonly JsonObject json;

    CfgReader(string path, JsonObject json) {
      this.path = path;
      this.json = json;
    }

    public static Config.Parser<A> obj<A>(Fn<CfgReader, A> read) =>
      Config.configParser.flatMapTry((path, json) => read(new CfgReader(path, json)));

    public A get<A>(string key, Config.Parser<A> parser) =>
      Config.configPathedParser(key, parser)(path, json).fold(e => throw new Exception(e), a => a);

    /// <summary>The field's value, or the default when the field is absent.</summary>
    public A get<A>(string key, Config.Parser<A> parser, A defaultValue) =>
      json.ContainsKey(key) ? get(key, parser) : defaultValue;

    public static Config.Parser<ImmutableArray<E>> enumsParser<E>() where E : struct, Enum =>
      Config.arrayParser(Config.stringParser.flatMapTry((path, s) => Enum.Parse<E>(s)));
  }
}
