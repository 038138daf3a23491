// Replaces the maker's helper library com.beltelor.LORVARELLib.caching (ICache, ICachedBlob,
// PersistentDataCache): named blobs kept as files under the engine's persistent data path.
using System;
using System.IO;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.caching {
  public interface ICachedBlob<A> {
    /// <summary>Whether something has been stored.</summary>
    bool cached { get; }
    /// <summary>None if nothing is stored; else the stored value or why it could not be read.</summary>
    Option<Try<A>> read();
    Try<Unit> store(A data);
  }

  public interface ICache<A> {
    ICachedBlob<A> blobFor(string name);
  }

  public static class PersistentDataCache {
    public static readonly Option<ICache<string>> stringInstance = F.some<ICache<string>>(
      new FileCache(() => Path.Combine(UnityEngine.Application.persistentDataPath, "cache"))
    );
  }

  class FileCache : ICache<string> {
    readonly Fn<string> dir;
    public FileCache(Fn<string> dir) { this.dir = dir; }
    public ICachedBlob<string> blobFor(string name) => new FileBlob(() => Path.Combine(dir(), name));
  }

  class FileBlob : ICachedBlob<string> {
    readonly Fn<string> path;
    public FileBlob(Fn<string> path) { this.path = path; }

    public bool cached => File.Exists(path());
    public Option<Try<string>> read() =>
      cached ? F.some(F.doTry(() => File.ReadAllText(path()))) : F.none<Try<string>>();
    public Try<Unit> store(string data) => F.doTry(() => {
      Directory.CreateDirectory(Path.GetDirectoryName(path()));
      File.WriteAllText(path(), data);
      return F.unit;
    });
    public override string ToString() => $"FileBlob({path()})";
  }

  class NoBlob<A> : ICachedBlob<A> {
    public bool cached => false;
    public Option<Try<A>> read() => F.none<Try<A>>();
    public Try<Unit> store(A data) => new Try<Unit>(F.unit);
    public override string ToString() => "NoBlob";
  }

  class MappedBlob<A, B> : ICachedBlob<B> {
    readonly ICachedBlob<A> blob;
    readonly Fn<A, B> to;
    readonly Fn<B, A> from;
    public MappedBlob(ICachedBlob<A> blob, Fn<A, B> to, Fn<B, A> from) { this.blob = blob; this.to = to; this.from = from; }

    public bool cached => blob.cached;
    public Option<Try<B>> read() => blob.read().map(t => t.isSuccess ? F.doTry(() => to(t.toOption.get)) : new Try<B>(t.exception));
    public Try<Unit> store(B data) {
      var a = F.doTry(() => from(data));
      return a.isSuccess ? blob.store(a.toOption.get) : new Try<Unit>(a.exception);
    }
    public override string ToString() => $"Mapped({blob})";
  }

  public static class CachedBlobExts {
    /// <summary>The blob, or one that stores nothing when there is none.</summary>
    public static ICachedBlob<A> optToCachedBlob<A>(this Option<ICachedBlob<A>> opt) => opt.getOrElse(() => new NoBlob<A>());

    /// <summary>The blob read and written through the conversions (a failed read gives an error).</summary>
    public static ICachedBlob<B> bimap<A, B>(this ICachedBlob<A> blob, Fn<A, B> to, Fn<B, A> from) =>
      new MappedBlob<A, B>(blob, to, from);
  }
}
