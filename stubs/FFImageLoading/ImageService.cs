// Stand-in for FFImageLoading: ImageService, its configuration and memory cache, and the load task that puts an image into a view.
using System;
using System.Collections.Generic;
using System.IO;
using FFImageLoading.Cache;
using FFImageLoading.Config;
using FFImageLoading.Views;
using FFImageLoading.Work;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Configuration Config { get; } = new Configuration();

        internal ImageCache Cache { get; }

        ImageService() => Cache = new ImageCache(Config);

        /// <summary>A path that is a web address loads from the web; any other names an image of the app (a drawable by its file name).</summary>
        public TaskParameter Load(string path)
        {
            var source = Uri.TryCreate(path, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https")
                ? ImageSource.Url
                : ImageSource.CompiledResource;
            return new TaskParameter(source, path);
        }

        /// <summary>Runs the load: the view shows the drawable the source names, or nothing when there is none.</summary>
        internal void Run(TaskParameter task, ImageViewAsync view)
        {
            try
            {
                if (task.Source == ImageSource.Url)
                    throw new IOException("No network image source is reachable: " + task.Path);

                var name = Path.GetFileNameWithoutExtension(task.Path);
                int id = Cache.Get(name, () => view.Context.Resources.GetIdentifier(name, "drawable", view.Context.PackageName));
                if (id == 0)
                    throw new FileNotFoundException("No image named " + name, task.Path);

                view.SetImageResource(id);
                task.Complete(null);
            }
            catch (Exception ex)
            {
                view.SetImageDrawable(null);
                task.Complete(ex);
            }
        }

        public void InvalidateMemoryCache() => Cache.Clear();
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        /// <summary>How many image names the memory cache keeps resolved.</summary>
        public int MaxMemoryCacheSize { get; set; } = 256;
    }
}

namespace FFImageLoading.Cache
{
    /// <summary>The drawable ids of the image names already resolved, most recent last.</summary>
    public class ImageCache
    {
        readonly Configuration config;
        readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        readonly LinkedList<string> order = new LinkedList<string>();

        public ImageCache(Configuration config) => this.config = config;

        public int Get(string key, Func<int> resolve)
        {
            lock (ids)
            {
                if (ids.TryGetValue(key, out var id))
                {
                    order.Remove(key);
                    order.AddLast(key);
                    return id;
                }
            }
            var resolved = resolve();
            lock (ids)
            {
                if (!ids.ContainsKey(key)) order.AddLast(key);
                ids[key] = resolved;
                while (order.Count > Math.Max(1, config.MaxMemoryCacheSize))
                {
                    ids.Remove(order.First.Value);
                    order.RemoveFirst();
                }
            }
            return resolved;
        }

        public void Clear()
        {
            lock (ids) { ids.Clear(); order.Clear(); }
        }
    }
}

namespace FFImageLoading.Work
{
    public enum ImageSource
    {
        CompiledResource,
        Url,
    }

    public interface ITransformation
    {
        string Key { get; }
    }

    /// <summary>One load: its source, the transformations asked for, and how it ended.</summary>
    public class TaskParameter
    {
        readonly List<ITransformation> transformations = new List<ITransformation>();

        public TaskParameter(ImageSource source, string path)
        {
            Source = source;
            Path = path;
        }

        public ImageSource Source { get; }
        public string Path { get; }
        public IReadOnlyList<ITransformation> Transformations => transformations;
        public bool IsCompleted { get; private set; }
        public Exception Exception { get; private set; }

        public TaskParameter Transform(ITransformation transformation)
        {
            transformations.Add(transformation);
            return this;
        }

        public void Into(ImageViewAsync view) => ImageService.Instance.Run(this, view);

        internal void Complete(Exception exception)
        {
            Exception = exception;
            IsCompleted = true;
        }
    }
}
