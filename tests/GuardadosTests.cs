/*
 * Saves and loads games through the running program, then checks the files in the saves folder and
 * the rows the main menu builds from them. Each test starts a game with Juego, saves through Motor
 * commands and returns to scene 0 with AlMenu. It then reads the cadaJuegoScripto rows or loads
 * one. Mapa and Recursos flatten the tile grid into values that can be compared, so a loaded game
 * can be set against the one saved.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GuardadosTests
{
    static string Saves => Partida.Datos + "/saves";
    static string[] Archivos(string patron) => Directory.GetFiles(Saves, patron).Select(Path.GetFileName).ToArray();

    /// <summary>Back to the main menu scene, as the pause menu's button does.</summary>
    static void AlMenu()
    {
        // A scene load takes effect on the next frame, hence one Bucle.Cuadro before any row is
        // read.
        SceneManager.LoadScene(0);
        Bucle.Cuadro();
    }

    /// <summary>
    /// Indices into this array are what '#n' picks in commands such as 'call cadaJuegoScripto#n',
    /// so Fila and IndexOf below count in this same order.
    /// </summary>
    static cadaJuegoScripto[] Filas() => Bucle.Vivos().SelectMany(g => g.GetComponents<cadaJuegoScripto>()).ToArray();
    static string Texto(Component fila, int hijo) => fila.transform.GetChild(hijo).GetComponent<TMP_Text>().text;
    /// <summary>The host's index of the save row of this city.</summary>
    static int Fila(string ciudad) => System.Array.FindIndex(Filas(), f => Texto(f, 1).StartsWith(ciudad));

    static Motor Juego(string ciudad, int bioma = 0)
    {
        Partida.Orden("call MainMenu CambiarNombreCiudad " + ciudad, "call MainMenu MudarTaille 40");
        return Partida.NuevoJuego(bioma);
    }

    static void Camino(Motor m, int i, int j) => m.Construir(m.cidString2int("camino"), i, j, new Motor.EmplazamientoClass(-1, 0, 1, 1, 0, 0, 1, 1), true);
    /// <summary>A dry stretch: six tiles from (i, j) along j and the row i + 1 beside them.</summary>
    static (int, int) TierraFirme(Motor m) => (from i in Enumerable.Range(1, m.L - 3) from j in Enumerable.Range(1, m.L - 8)
        where Enumerable.Range(j, 6).All(k => !m.mapa[i, k].aguaBase && !m.mapa[i + 1, k].aguaBase) select (i, j)).First();

    [Fact]
    public void GuardarEscribeLaPartidaSuCabeceraYElContinuarYElMenuLaLista()
    {
        Partida.Empezar();
        Juego("Lota");
        Partida.Orden("frames 400", "call Motor SavePlayer false");
        // Taken after the first save only, so it holds player.urk, one long save and its header.
        string[] urk = Archivos("*.urk");
        for (int k = 0; k < 4; k++) Partida.Orden("frames 1", "call Motor SavePlayer false");
        string largo = urk.Single(f => f != "player.urk" && !f.EndsWith("corto.urk"));
        Assert.Matches("^[0-9]{17}\\.urk$", largo);
        Assert.Equal(new[] { "player.urk", largo.Replace(".urk", "corto.urk"), largo }.OrderBy(f => f), urk.OrderBy(f => f));
        AlMenu();
        // One row per header, in descending ordinal order of the names. The next line relies on
        // that order to find the first save at the end.
        Assert.Equal(Archivos("*corto.urk").OrderByDescending(f => f, System.StringComparer.Ordinal), Filas().Select(f => Path.GetFileName(f.path).Replace(".urk", "corto.urk")));
        cadaJuegoScripto fila = Filas().Last(); // the first save, the oldest
        Assert.Equal("Lota", Texto(fila, 1));
        Assert.Equal("1", Texto(fila, 2));
        Assert.Equal("Temperate", Texto(fila, 3));
        Assert.Equal(Saves + "/" + largo, fila.path);
        Partida.SinErrores();
    }

    [Fact]
    public void ContinuarCargaElUltimoGuardado()
    {
        Partida.Empezar();
        Motor motor = Juego("Lota");
        // The spot is chosen before the first save, so the road exists only in the second save,
        // which Continue must load.
        var (i, j) = TierraFirme(motor);
        Partida.Orden("call Motor SavePlayer false");
        Camino(motor, i, j);
        Partida.Orden("frames 20", "call Motor SavePlayer false");
        AlMenu();
        Partida.Orden("call MainMenu ContinueGame", "frames 1");
        motor = Partida.Uno<Motor>();
        Assert.Equal(1, Bucle.Escena);
        Assert.Equal("camino", motor.mapa[i, j].constru?.noCod);
        Assert.Contains("textoNombre: Lota", Partida.Orden("screen"));
        Partida.SinErrores();
    }

    /// <summary>Not a city: what a save file that comes from someone else may hold instead.</summary>
    [System.Serializable]
    class Ajena
    {
        /// <summary>
        /// Incremented by the OnDeserialized hook, so any read of a planted file, by the menu list
        /// or by Continue, leaves a count above zero.
        /// </summary>
        public static int leidas;
        [System.Runtime.Serialization.OnDeserialized] void Leida(System.Runtime.Serialization.StreamingContext c) => leidas++;
    }

    [Fact] // the menu's list and Continue read no other type than a save's
    public void UnGuardadoQueTraeOtraCosaNoSeLee()
    {
        Partida.Empezar();
        Juego("Lota");
        Partida.Orden("call Motor SavePlayer false");
#pragma warning disable SYSLIB0011
        // Every file in the folder, player.urk included, is overwritten with a serialized Ajena.
        foreach (string f in Directory.GetFiles(Saves))
            using (FileStream s = File.Create(f)) new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(s, new Ajena());
#pragma warning restore SYSLIB0011
        Ajena.leidas = 0;
        AlMenu();
        Assert.Equal(0, Ajena.leidas);
        Partida.Orden("call MainMenu ContinueGame");
        Assert.Equal(0, Ajena.leidas);
        // Continue stays on the menu scene. Every logged error is a SerializationException, and no
        // Ajena was ever built.
        Assert.Equal(0, Bucle.Escena);
        Assert.NotEmpty(Bucle.errores);
        Assert.All(Bucle.errores, e => Assert.IsType<System.Runtime.Serialization.SerializationException>(e));
    }

    [Fact]
    public void CargarRestauraMapaEdificiosRecursosPoliticasDesbloqueosYFecha()
    {
        Partida.Empezar();
        Motor motor = Juego("Lota");
        var (i, j) = TierraFirme(motor);
        // Six roads along row i, then a cabin at (i + 1, j + 1), inside the dry row beside them.
        for (int k = j; k < j + 6; k++) Camino(motor, i, k);
        motor.Construir(motor.cidString2int("protoCabanha"), i + 1, j + 1, new Motor.EmplazamientoClass(-1, 0, 1, 1, 0, 0, 1, 1), true);
        motor.ControlSc.CambiarPolitica("mercadoLibre", true);
        int taller = motor.cidString2int("taller");
        // Precondition: the workshop starts locked, so finding it open after loading can come only
        // from the saved construsYaDesbloqueadas.
        Assert.True(motor.Bloqueado(motor.ConstruccionesTodas[taller].desbloquea, taller));
        motor.construsYaDesbloqueadas.Add(taller);
        motor.InicSc.tutorial.ForEach(t => t.done = true);
        Partida.Orden("frames 600");
        // The snapshots are taken after 600 frames, so date, money and resources have moved off
        // their starting values.
        string mapa = Mapa(motor);
        var recursos = Recursos(motor);
        float contador = motor.ControlSc.contador, dinero = Recurso(motor, "dinero");
        Partida.Orden("call Motor SavePlayer false");
        AlMenu();
        Partida.Orden("call cadaJuegoScripto CargarEstaPartida", "frames 1");

        motor = Partida.Uno<Motor>();
        Assert.Equal(mapa, Mapa(motor));
        // Subset rather than equality: every saved natural resource must be back, but trees may
        // spread in the frame after loading.
        Assert.Subset(Recursos(motor), recursos);
        Assert.Equal(dinero, Recurso(motor, "dinero"));
        // The counter may advance by up to one in that frame, hence the range contador..contador +
        // 1.
        Assert.InRange(motor.ControlSc.contador, contador, contador + 1);
        Assert.Equal(new[] { "mercadoLibre" }, motor.InicSc.politicas.Where(p => p.activate).Select(p => p.codeName));
        Assert.False(motor.Bloqueado(motor.ConstruccionesTodas[taller].desbloquea, taller));
        Assert.All(motor.InicSc.tutorial, t => Assert.True(t.done));
        Assert.DoesNotContain("textoTutorial", Partida.Orden("screen"));
        Partida.SinErrores();
    }

    static float Recurso(Motor m, string codigo) => m.misRecursosAcumulablesX.First(k => k.Key.nombreCodificado == codigo).Value;
    /// <summary>
    /// One entry per tile in row-major order: the biome, '~' for base water, then any building
    /// code, for example '3~' or '0camino'.
    /// </summary>
    static string Mapa(Motor m) => string.Join("|", m.mapa.Cast<Motor.EscaqueClass>().Select(e => e.bioma + (e.aguaBase ? "~" : "") + e.constru?.noCod));
    /// <summary>The natural resources but ground, by tile (trees may spread onto empty ground in any frame).</summary>
    static System.Collections.Generic.HashSet<string> Recursos(Motor m) =>
        Enumerable.Range(0, m.L * m.L).Where(k => m.mapa[k / m.L, k % m.L].recurso?.fondo == false).Select(k => k + m.mapa[k / m.L, k % m.L].recurso.nombreCodigo).ToHashSet();

    [Fact]
    public void CargarDeLaListaActivaLosModsQueLaPartidaNecesitaYCargaSuMundo()
    {
        Partida.Empezar(() =>
        {
            // The setup runs before the program starts: Necesario gets an add3dModels.txt file,
            // Opcional gets none, and both are switched on in PlayerPrefs.
            Directory.CreateDirectory(Partida.Mods + "/Necesario");
            File.WriteAllText(Partida.Mods + "/Necesario/add3dModels.txt", "");
            Directory.CreateDirectory(Partida.Mods + "/Opcional");
            PlayerPrefs.SetInt("mod_Necesario", 1);
            PlayerPrefs.SetInt("mod_Opcional", 1);
        });
        Motor motor = Juego("Lota");
        string mapa = Mapa(motor);
        Partida.Orden("call Motor SavePlayer false");
        AlMenu();
        foreach (string mod in new[] { "Necesario", "Opcional" })
            Partida.Orden("call modScripto#" + System.Array.FindIndex(Bucle.Vivos().SelectMany(g => g.GetComponents<modScripto>()).ToArray(), m => m.cual == mod) + " Activame false");
        Assert.Empty(DatosEternos.Instance.modsActivados);

        Partida.Orden("call cadaJuegoScripto#" + Fila("Lota") + " CargarEstaPartida", "frames 1");
        // Only Necesario comes back on, though both mods were active when the game was saved.
        Assert.Equal(new[] { "Necesario" }, DatosEternos.Instance.modsActivados);
        Assert.Equal(mapa, Mapa(Partida.Uno<Motor>()));
        Partida.SinErrores();
    }

    [Fact]
    public void UnaPartidaDeMapaDlcNoSeCargaSinElDlc()
    {
        Partida.Empezar();
        Steamworks.SteamApps.ComprarDlcDePrueba(new Steamworks.AppId_t(2215480U));
        Juego("Nieve", 5);
        Partida.Orden("call Motor SavePlayer false");
        AlMenu();
        Assert.True(Filas().Single().transform.GetChild(4).GetComponent<UnityEngine.UI.Button>().interactable);

        Steamworks.SteamApps.OlvidarDlcs();
        AlMenu();
        // Once the DLC is forgotten and the menu is rebuilt, loading answers 'not available' and
        // the scene stays 0.
        Assert.Contains("not available", Programa.Orden("call cadaJuegoScripto CargarEstaPartida"));
        Assert.Equal(0, Bucle.Escena);
    }

    [Fact]
    public void EliminarBorraSusDosArchivosEscondeLaFilaYSubeLasDeAbajo()
    {
        Partida.Empezar();
        Juego("Lota");
        Partida.Orden("call Motor SavePlayer false", "frames 1", "call Motor SavePlayer false");
        AlMenu();
        // k is the rows' own index field, and the rows with 0 and 1 are the two saves.
        cadaJuegoScripto primera = Filas().Single(f => f.k == 0), segunda = Filas().Single(f => f.k == 1);
        float y = segunda.transform.position.y;

        Partida.Orden("call cadaJuegoScripto#" + System.Array.IndexOf(Filas(), primera) + " EliminarEstaPartida");
        Assert.False(primera.gameObject.activeSelf);
        Assert.Equal(y + 37f, segunda.transform.position.y);
        Assert.False(File.Exists(primera.path));
        Assert.False(File.Exists(primera.path.Replace(".urk", "corto.urk")));
        Assert.True(File.Exists(segunda.path));
        // The two saves made five .urk files together with player.urk. Deleting one save's long
        // file and header leaves three.
        Assert.Equal(3, Archivos("*.urk").Length);
        Partida.SinErrores();
    }

    [Fact] // cities newest first, each with the difficulty the menu showed for its map (a desert with lagoons)
    public void LaVictoriaDejaLaCiudadEnElRankingDelMenu()
    {
        Partida.Empezar();
        PlayerPrefs.SetInt("Victoria_0_" + Partida.Menu(true).PathsBioma(0)[0].nombreCodigo, 1);
        MainMenu.PathClass camino = Partida.Menu(true).PathsBioma(1)[0];
        Partida.Orden("call MainMenu MudarBioma 1", "call MainMenu ValidarBiomas 1", "call MainMenu MudarRio 4");
        // Substring(15) drops the 'dificultadObj: ' prefix, whose length is 13 + 2. The value is
        // read after biome and river are chosen.
        string dificultad = Partida.Orden("screen").Split('\n').First(l => l.StartsWith("dificultadObj")).Substring(15);
        Partida.Orden("call MainMenu PlayGame", "frames 200");
        Partida.Uno<Motor>().pathTipo = camino.nombreCodigo;
        for (int k = 0; k < 4; k++)
        {
            DatosEternos.Instance.nombreCiudad = "Lota" + k;
            Partida.Orden("call Control Victoria false");
            System.Threading.Thread.Sleep(2); // a file a millisecond
        }
        Assert.Equal(4, Archivos("*.urt").Length);
        AlMenu();
        Assert.DoesNotContain("No cities in the ranking", Partida.Orden("screen"));
        Transform[] filas = Bucle.Vivos().Where(g => g.name == "cadaCiudadR(Clone)").Select(g => g.transform).ToArray();
        // Newest first, so the last victory, Lota3, heads the list.
        Assert.Equal(new[] { "Lota3", "Lota2", "Lota1", "Lota0" }, filas.Select(f => Texto(f, 1)));
        Assert.Equal(new[] { "Lota3", "1", "Desert" }, Enumerable.Range(1, 3).Select(h => Texto(filas[0], h)));
        Assert.Equal(float.Parse(dificultad.TrimEnd('%')), float.Parse(Texto(filas[0], 4).TrimEnd('%')), 3); // the row prints the float as it is
        Assert.Equal(camino.color, filas[0].GetChild(9).GetComponent<UnityEngine.UI.Image>().color);
        Partida.SinErrores();
    }

    [Fact]
    public void ElMenuFijaCadaCuantosAniosSeAutoguarda()
    {
        Partida.Empezar();
        Partida.Orden("call MainMenu CambiarAutoSaveFreq 0");
        Assert.Equal(1, PlayerPrefs.GetInt("AutoSaveFreq"));
        Motor motor = Juego("Lota");
        // Starting from 11, 210 frames bring the counter to 12. The autosave written then comes
        // with its header, making two files.
        motor.ControlSc.contador = 11;
        Partida.Orden("frames 210");
        Assert.Equal(12, motor.ControlSc.contador);
        Assert.Equal(2, Archivos("*autosave*").Length);
        AlMenu();
        Assert.Equal("Lota - autosaved", Texto(Filas().Single(), 1));
        Partida.SinErrores();
    }

    [Fact]
    public void EnElJuegoSePuedeDejarDeAutoguardar()
    {
        Partida.Empezar();
        Partida.Orden("call MainMenu CambiarAutoSaveFreq 0");
        Motor motor = Juego("Lota");
        Partida.Orden("call Motor CambiarAutoSaveFreq 5");
        // The in-game choice writes 0 to the same key, and no autosave appears when the counter
        // reaches 12.
        Assert.Equal(0, PlayerPrefs.GetInt("AutoSaveFreq"));
        motor.ControlSc.contador = 11;
        Partida.Orden("frames 210");
        Assert.Equal(12, motor.ControlSc.contador);
        Assert.Empty(Archivos("*autosave*"));
    }

    [Theory]
    [InlineData(0, 10)]
    [InlineData(3, 11)]
    public void SoloQuedanLosUltimosAutoguardados(int opcion, int quedan)
    {
        Partida.Empezar();
        Partida.Orden("call MainMenu CambiarAutoSaveDel " + opcion);
        Juego("Lota");
        Partida.Orden("call Motor SavePlayer false");
        string primero = null;
        for (int k = 0; k < 11; k++)
        {
            Partida.Orden("call Motor SavePlayer true");
            // ??= records the name of the first autosave only, while exactly one exists.
            primero ??= Archivos("*autosave.urk").Single();
        }
        Assert.Equal(quedan, Archivos("*autosave.urk").Length);
        Assert.Equal(quedan, Archivos("*autosavecorto.urk").Length);
        Assert.Equal(quedan == 11, Archivos("*").Contains(primero));
        // The 3 is player.urk plus the manual save and its header, and each kept autosave adds
        // two. For option 0 that gives 3 + 2 * 10 = 23.
        Assert.Equal(3 + 2 * quedan, Archivos("*").Length);
    }
}
