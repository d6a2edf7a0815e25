using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine, a server stand-in without replies and the services'
// refusing defaults, on a new install: a data folder of its own.
public abstract class GameTest : IDisposable
{
    static GameTest()
    {
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters)
                continue;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                    InitialStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
            }
        }
    }

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        Engine.Reset();
        NewSession();
        GameServer.Start();
        GameServer.Clear();
        Device.Reset();
        Android.Clear();
        Android.Answers.Clear();
        Store.Reset();
        Ads.Reset();
        GooglePlay.Reset();
        Records.Reset();
        Android.Answers["GetInternalDir"] = Application.persistentDataPath;
    }

    // The game's static fields as a fresh process has them, taken before any test runs.
    static readonly List<KeyValuePair<FieldInfo, object>> InitialStatics = new List<KeyValuePair<FieldInfo, object>>();

    // What a restart of the game's process does to its own static state.
    protected static void NewSession()
    {
        foreach (KeyValuePair<FieldInfo, object> field in InitialStatics)
            field.Key.SetValue(null, field.Value);
    }

    public void Dispose()
    {
        Engine.Reset();
        // The saves this session queued (the last ones as its objects went) finish, as they would
        // before the process ends.
        FieldInfo works = typeof(QueueWorkItem).GetField("works", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (KeyValuePair<FieldInfo, object> field in InitialStatics)
        {
            for (int i = 0; field.Value is QueueWorkItem && ((System.Collections.ICollection)works.GetValue(field.Value)).Count > 0 && i < 5000; i++)
                Thread.Sleep(1);
        }
    }

    // The game's start: the splash scene runs until the main menu is loaded, the store started and
    // the analytics object kept.
    protected static void Started()
    {
        SplashScene.Build();
        Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
    }

    protected static void Frames(int count, float seconds = 1 / 30f)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame(seconds);
    }

    // Runs frames until done() holds; the game's save workers run on their own threads meanwhile.
    protected static bool RunUntil(Func<bool> done, int maxFrames = 900)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (done())
                return true;
            Engine.Frame(1 / 30f);
            Thread.Sleep(1);
        }
        return done();
    }

    protected static int Sent(string route)
    {
        return GameServer.Requests.FindAll(r => r.Route == route).Count;
    }
}
