/*
 * Base class for the component tests. It stands up the services the pages inject and answers
 * localStorage calls from a per-test dictionary. Storage is static, so each constructor resets its
 * private initialized flag and hands it this test's services. Test parallelization is disabled for
 * the assembly because that static state is shared. The helpers build a Song from lyrics and a key
 * and save songs with their descriptors.
 */
using System.Reflection;
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MusicUI.Model;
using Radzen;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MusicUI.Tests;

// A bUnit context whose browser localStorage is the dictionary Store, answered through JSInterop,
// with the services that Program.cs registers.
public abstract class MusicUITestContext : BunitContext
{
    protected readonly Dictionary<string, string> Store = new();

    protected MusicUITestContext()
    {
        // In Loose mode, JS calls without a handler, such as SaveBytesAsFile, return defaults
        // instead of throwing, and they are still recorded in JSInterop.Invocations, which the
        // tests read.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // GetValueOrDefault returns null for a missing key, the same as the browser's getItem.
        JSInterop.AddInvocationHandler(new StoreHandler<string?>("localStorage.getItem", key => Store.GetValueOrDefault(key)));
        JSInterop.AddInvocationHandler(new StoreHandler<bool>("localStorage.hasOwnProperty", key => Store.ContainsKey(key)));
        // setItem overwrites an existing key, as the browser does.
        JSInterop.SetupVoid("localStorage.setItem", i => { Store[(string)i.Arguments[0]!] = (string)i.Arguments[1]!; return true; }).SetVoidResult();
        JSInterop.SetupVoid("localStorage.removeItem", i => { Store.Remove((string)i.Arguments[0]!); return true; }).SetVoidResult();
        Services.AddBlazoredLocalStorage();
        Services.AddScoped<ISessionStorageService, SessionStorageService>();
        Services.AddScoped<DialogService>();

        // Storage keeps the first service it is handed; each test hands it its own.
        typeof(Storage).GetField("storageInitialized", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);
        // This must come after the reset above, or Storage would keep the services from an earlier
        // test.
        Storage.InitializeStorage(Services.GetRequiredService<ILocalStorageService>(), Services.GetRequiredService<ISessionStorageService>());
    }

    /// <summary>
    /// The lyrics are tokenized before the key is set.
    /// </summary>
    protected static Song MakeSong(string lyricsChords, string key)
    {
        Song song = new Song();
        song.GenerateTokensList(lyricsChords);
        song.UpdateKey(key);
        return song;
    }

    protected async Task StoreSongs(params (SongDescriptor descriptor, Song song)[] songs)
    {
        // All descriptors are saved first as one list, then each song under its descriptor's ID.
        await Storage.SaveSongDescriptors(songs.Select(s => s.descriptor).ToList());
        foreach (var (descriptor, song) in songs)
            await Storage.SaveSong(descriptor.ID, song);
    }

    protected void NavigateTo(string uri) => Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo(uri);

    private class StoreHandler<T> : JSRuntimeInvocationHandlerBase<T>
    {
        private readonly Func<string, T> answer;

        /// <summary>
        /// false marks this handler as not catch-all. It only answers calls whose identifier
        /// matches.
        /// </summary>
        public StoreHandler(string identifier, Func<string, T> answer) : base(i => i.Identifier == identifier, false)
        {
            this.answer = answer;
        }

        /// <summary>
        /// Both localStorage handlers take the key as the first argument.
        /// </summary>
        protected override Task<T> HandleAsync(JSRuntimeInvocation invocation) => Task.FromResult(answer((string)invocation.Arguments[0]!));
    }
}
