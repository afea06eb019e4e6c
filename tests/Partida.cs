// Test helper: starts the program as the host does (its scenes, its commands) in fresh folders.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using SpiffyBit.EpicOnlineServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share static state (Bucle, PlayerPrefs, environment variables, the seed), so the assembly
/// attribute above turns off parallel runs.
/// </summary>
public static class Partida
{
    public static string Datos => Application.persistentDataPath;
    public static string Mods => Application.streamingAssetsPath;

    /// <summary>A fresh start: empty saves, settings and mods folders (antes may fill them), the menu scene loaded and one frame run.</summary>
    public static void Empezar(Action antes = null)
    {
        string dir = Path.Combine(Path.GetTempPath(), "ciudad-pruebas", Guid.NewGuid().ToString("N"));
        string assets = Path.Combine(dir, "Assets");
        Directory.CreateDirectory(Path.Combine(assets, "StreamingAssets"));
        // ASSETS_PATH is cleared so that Application.dataPath, read on the next line, does not
        // point into the previous test's folder.
        Environment.SetEnvironmentVariable("ASSETS_PATH", null);
        // Resources is only a link to the shipped folder. Reglas swaps it for a copy before
        // editing, so the shipped rules are never written.
        Directory.CreateSymbolicLink(Path.Combine(assets, "Resources"), Path.Combine(Application.dataPath, "Resources"));
        Environment.SetEnvironmentVariable("ASSETS_PATH", assets);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(dir, "datos"));
        Bucle.Reiniciar();
        // A fixed seed gives repeatable maps. A test can reseed after this, as the ruins test
        // does.
        UnityEngine.Random.InitState(7);
        DatosEternos.Instance = null;
        GameManager.GM = null;
        AchievementSystem.CurrentPlatform = StorePlatform.NONE;
        Steamworks.SteamApps.OlvidarDlcs();
        Steamworks.SteamUserStats.logros.Clear();
        EpicAchievements.logros.Clear();
        // antes runs after the folders and static state are reset but before the menu scene loads,
        // so whatever it writes is there at startup.
        antes?.Invoke();
        Escenas.Registrar();
        Bucle.CargarEscena(0);
        Bucle.Cuadro();
    }

    /// <summary>For Empezar's antes: this map type's rules file as cambio leaves it (the rest of Assets/Resources as shipped).</summary>
    public static void Reglas(int bioma, Action<JsonNode> cambio)
    {
        // LinkTarget is the shipped folder. Deleting the link leaves that folder untouched.
        string res = Path.Combine(Application.dataPath, "Resources"), origen = new DirectoryInfo(res).LinkTarget;
        Directory.Delete(res);
        foreach (string f in Directory.GetFiles(origen, "*", SearchOption.AllDirectories))
        {
            string copia = Path.Combine(res, Path.GetRelativePath(origen, f));
            Directory.CreateDirectory(Path.GetDirectoryName(copia));
            File.Copy(f, copia);
        }
        // Map types 5 and up keep their rules under DLC_1, the others under Reglas.
        string reglas = Path.Combine(res, bioma < 5 ? "Reglas" : "DLC_1", "reglasBioma_" + bioma + ".json");
        JsonNode r = JsonNode.Parse(File.ReadAllText(reglas));
        cambio(r);
        File.WriteAllText(reglas, r.ToJsonString());
    }

    /// <summary>Runs host command lines; fails on what the host answers as an error.</summary>
    public static string Orden(params string[] lineas)
    {
        // Every line runs before the check, so an error in one line does not stop the lines after
        // it.
        string r = string.Concat(lineas.Select(Programa.Orden));
        Assert.DoesNotContain("error:", r);
        return r;
    }

    /// <summary>A new game of this map type started from the menu (after these menu lines), run until its first month has ticked.</summary>
    public static Motor NuevoJuego(int bioma, params string[] menu)
    {
        Orden("call MainMenu MudarBioma " + bioma, "call MainMenu ValidarBiomas " + bioma);
        Orden(menu);
        Orden("call MainMenu PlayGame", "frames 2");
        // Scene 1 is the game; scene 0 is the menu.
        Assert.Equal(1, Bucle.Escena);
        return UnityEngine.Object.FindObjectOfType<Motor>();
    }

    public static T Uno<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    public static MainMenu Menu(bool importante) => Bucle.Vivos().Select(g => g.GetComponent<MainMenu>()).First(m => m != null && m.soyImportante == importante);

    public static void SinErrores() => Assert.Empty(Bucle.errores);
}
