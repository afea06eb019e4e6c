/*
 * Drives the game through Partida's text orders and checks menu settings, volume, ambient sound,
 * language, key bindings, links and quitting. Results are read back from engine state, PlayerPrefs
 * and the "screen" dump. Each test starts with Partida.Empezar and sets things in the menu through
 * Ajuste orders. Many tests then call Partida.NuevoJuego to check that the choice carries into the
 * Motor game. Trafico and Libres look for empty land on the Motor's map so that roads, traffic and
 * houses can be placed there, and most tests end with Partida.SinErrores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpiffyBit.Localization;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

// settings, volume, language, keys, links and quit.
public class AjustesTests
{
    /// <summary>
    /// Routes a MainMenu order through the MainMenuCarga component, e.g. Ajuste("Cliped 300") gives
    /// "call MainMenu@MainMenuCarga Cliped 300".
    /// </summary>
    static string Ajuste(string orden) => "call MainMenu@MainMenuCarga " + orden;
    static float Volumen(GameObject g) => g.GetComponent<AudioSource>().volume;

    /// <summary>A road of six tiles on free land, with a car and a pedestrian on it.</summary>
    static void Trafico(Motor motor)
    {
        // Rows run from 5 to L-6 and columns from 5 to L-12, so the six tiles j to j+5 stay clear
        // of the edge; the first run where all six are empty is used, and nothing is built if
        // there is none.
        for (int i = 5; i < motor.L - 5; i++)
            for (int j = 5; j < motor.L - 11; j++)
                if (Enumerable.Range(0, 6).All(k => motor.mapa[i, j + k].tipoEsc == Motor.TipoEscaque.nada))
                {
                    // Each road tile gets the shape that cid2figuraX computes for its own spot;
                    // the car and the pedestrian both go on the third tile, j+2.
                    for (int k = 0; k < 6; k++) motor.Construir(motor.cidString2int("camino"), i, j + k, motor.cid2figuraX("camino", i, j + k), true);
                    motor.PonerAuto(motor.cidString2int("autoPre"), i, j + 2);
                    motor.PonerPeaton(0, i, j + 2);
                    // Returning here leaves both loops after the first road is built.
                    return;
                }
    }

    /// <summary>
    /// Samples a 5 by 5 grid of tiles two apart around (i, j), with offsets -4 to 4 on each axis,
    /// so there are 25 candidates; callers must keep i and j at least 4 from the edge.
    /// </summary>
    static IEnumerable<(int, int)> Libres(Motor m, int i, int j) => from a in new[] { -4, -2, 0, 2, 4 } from b in new[] { -4, -2, 0, 2, 4 }
        where m.mapa[i + a, j + b].tipoEsc == Motor.TipoEscaque.nada select (i + a, j + b);

    [Fact]
    public void LosAjustesDelMenuRigenEnElJuego()
    {
        Partida.Empezar();
        // Every setting goes through the menu before any game exists, so the later asserts check
        // what the Motor reads when the game starts.
        Partida.Orden(Ajuste("PlayWindowed true"), Ajuste("Cliped 300"), Ajuste("FogDensidad 0.02"), Ajuste("FijarColor true"),
            Ajuste("FogColor AABBCC"), Ajuste("FovDistance 4"), Ajuste("SetAutos false"), Ajuste("MoverBordes true"),
            Ajuste("VSync false"), Ajuste("FPSLimiter 2"));
        // Windowed mode takes effect at once, while still in the menu.
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Motor motor = Partida.NuevoJuego(0);
        Partida.Orden("frames 60", "call Motor FogColor"); // an emptied colour field changes nothing
        Assert.Equal(300, Camera.main.farClipPlane);
        Assert.Equal(0.02f, RenderSettings.fogDensity);
        ColorUtility.TryParseHtmlString("#AABBCC", out Color color);
        Assert.Equal(color, RenderSettings.fogColor);
        motor.postProcesoGO.GetComponent<PostProcessVolume>().profile.TryGetSettings(out DepthOfField dof);
        Assert.Equal(4f, dof.focusDistance.value);
        // MoverBordes true shows up as the cursor being confined to the window.
        Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
        // With VSync off, FPSLimiter 2 is expected to give a frame-rate target of 30.
        Assert.Equal((0, 30), (QualitySettings.vSyncCount, Application.targetFrameRate));
        Assert.False(motor.verAutos);
        Assert.Equal(300, motor.cliped.value);
        Assert.Equal("AABBCC", motor.colorFog.text);
        Assert.True(motor.colorFog.interactable);
        // Turning FijarColor off and then on again must leave the stored flag at 1.
        Partida.Orden("call Motor FijarColor false", "call Motor FijarColor true");
        Assert.Equal(1, PlayerPrefs.GetInt("configuracion_fog_fijar_color"));
        Partida.SinErrores();
    }

    [Fact]
    public void EnElJuegoElPresetBajoQuitaElTraficoYRestablecerVuelveAlMedio()
    {
        Partida.Empezar();
        Motor motor = Partida.NuevoJuego(0);
        Trafico(motor);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("auto"));
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("peaton"));

        // Preset 0 removes cars and pedestrians within one frame, sets nivel 0, turns vSync off
        // and sets a far clip of 250; the screen shows this as Low.
        Partida.Orden("call Motor CambiarCalidadPreset 0", "frames 1");
        Assert.Empty(GameObject.FindGameObjectsWithTag("auto"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("peaton"));
        Assert.Equal((0, 0, 250f), (QualitySettings.nivel, QualitySettings.vSyncCount, Camera.main.farClipPlane));
        Assert.Contains("calidadPreset: Low", Partida.Orden("screen"));
        // While the Low preset is active, a newly built road gets no car.
        Trafico(motor);
        Assert.Empty(GameObject.FindGameObjectsWithTag("auto"));

        // Restablecer brings back nivel 1, vSync 1 and a clip of 1000, turns cars and pedestrians
        // on again and stores preset 2.
        Partida.Orden("call Motor RestablecerConfiguracion");
        Assert.Equal((1, 1, 1000f), (QualitySettings.nivel, QualitySettings.vSyncCount, Camera.main.farClipPlane));
        Assert.True(motor.verAutos && motor.verPeatones);
        Assert.Equal(2, PlayerPrefs.GetInt("configuracion_preset"));
        Partida.SinErrores();
    }

    [Fact]
    public void EnElMenuElPresetYRestablecerMuevenLosControles()
    {
        Partida.Empezar();
        // The fps limiter starts greyed out and becomes usable once preset 0 turns vSync off.
        MainMenu m = Partida.Menu(false);
        Assert.False(m.fpslimiter.interactable);
        Partida.Orden(Ajuste("CambiarCalidadPreset 0"));
        Assert.False(m.shadows.isOn || m.autos.isOn || m.peatones.isOn || m.sync.isOn);
        Assert.Equal(250, m.cliped.value);
        Assert.True(m.fpslimiter.interactable);
        // The default of 1 in this read would show up if preset 0 had not written the cars flag.
        Assert.Equal(0, PlayerPrefs.GetInt("configuracion_autos", 1));

        // Windowed mode, a fixed fog colour and a custom colour are set first, so that Restablecer
        // has something to undo.
        Partida.Orden(Ajuste("PlayWindowed true"), Ajuste("FijarColor true"), Ajuste("FogColor 123456"), Ajuste("RestablecerConfiguracion"));
        Assert.Equal((FullScreenMode.FullScreenWindow, 1), (Screen.fullScreenMode, QualitySettings.vSyncCount));
        Assert.True(m.shadows.isOn && m.autos.isOn && m.peatones.isOn && m.sync.isOn);
        Assert.Equal(1000, m.cliped.value);
        // After the reset the limiter sits at 6, and the fog field shows the default text but is
        // locked, because FijarColor is off again.
        Assert.Equal(6, m.fpslimiter.value);
        Assert.Equal("C0D9D5", m.colorFog.text);
        Assert.False(m.colorFog.interactable);
        Assert.Contains("calidadPreset: High", Partida.Orden("screen"));
        // haceCustom makes the screen dump report the preset as Custom.
        Assert.Contains("calidadPreset: Custom", Partida.Orden(Ajuste("haceCustom"), "screen"));
    }

    [Fact]
    public void ElVolumenDelMenuSuenaEnElJuego()
    {
        Partida.Empezar();
        MainMenu m = Partida.Menu(false);
        // Master 0.8 times effects 0.5 gives 0.4 on Motor1; music at 0.25 ends at 0.1, which is
        // half of 0.8 times 0.25.
        Partida.Orden(Ajuste("SetVolumeMaestro 0.8"), Ajuste("SetVolume 0.5"), Ajuste("SetVolumeMusic 0.25"));
        Assert.Equal(0.4f, Volumen(m.Motor1), 3);
        Assert.Equal(0.1f, Volumen(m.MusicaObj), 3);

        // The game's sources start at the same levels that were set in the menu.
        Motor motor = Partida.NuevoJuego(0);
        Assert.Equal(0.4f, Volumen(motor.gameObject), 3);
        Assert.Equal(0.1f, Volumen(motor.MusicaObj), 3);
        // Setting master to 0.4 halves both sources: effects become 0.4 × 0.5 = 0.2 and music
        // becomes 0.4 × 0.25 × 0.5 = 0.05, and the new master value is stored.
        Partida.Orden("call Motor SetVolumeMaestro 0.4");
        Assert.Equal(0.2f, Volumen(motor.gameObject), 3);
        Assert.Equal(0.05f, Volumen(motor.MusicaObj), 3);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("VolumenMaestro"));
        Partida.SinErrores();
    }

    [Fact]
    public void ElSonidoAmbienteSigueALaCiudadYALaAltura()
    {
        Partida.Empezar();
        Motor motor = Partida.NuevoJuego(0);
        // The test expects child 0 of Listeneros to sound on open land, child 1 only once houses
        // stand around, and child 2 only after zooming out.
        Func<int, float> ambiente = k => Volumen(motor.Listeneros.transform.GetChild(k).gameObject);
        // Takes the first tile with more than 15 of its 25 Libres samples empty, so that houses
        // can go all around it.
        var (i, j) = (from x in Enumerable.Range(5, motor.L - 10) from z in Enumerable.Range(5, motor.L - 10)
                      where Libres(motor, x, z).Count() > 15 select (x, z)).First();
        Vector3 oido = motor.Listeneros.transform.position;
        // Moving the camera by the gap between the listener and the tile brings the listener onto
        // that tile, which the assert after 20 frames checks.
        Camera.main.transform.position += new Vector3(motor.itox(i) - oido.x, 0, motor.itox(j) - oido.z);
        Partida.Orden("frames 20");
        Assert.Equal((i, j), (motor.xtoi(motor.Listeneros.transform.position.x), motor.xtoi(motor.Listeneros.transform.position.z)));
        Assert.True(ambiente(0) > 0);
        Assert.Equal(0, ambiente(1));
        Assert.Equal(0, ambiente(2));

        // Builds a villa on each empty sample point around the tile.
        foreach (var (x, z) in Libres(motor, i, j))
            motor.Construir(motor.cidString2int("villa"), x, z, motor.cid2figuraX("villa", x, z, true), true);
        Partida.Orden("frames 100");
        Assert.True(ambiente(1) > 0);

        float pajaros = Volumen(motor.chincolMovil);
        // Zooming the orthographic camera out to size 135 must make child 2 more than ten times
        // louder than child 0, and cut the bird sound below a tenth of its earlier level.
        Camera.main.orthographicSize = 135;
        Partida.Orden("frames 100");
        Assert.True(ambiente(2) > 10 * ambiente(0));
        Assert.True(Volumen(motor.chincolMovil) < pajaros / 10);
        Partida.SinErrores();
    }

    [Fact]
    public void ElIdiomaElegidoEnElMenuSigueEnElJuego()
    {
        Partida.Empezar();
        // Language 1 is stored as Spanish, and the menu texts switch at once.
        Partida.Orden(Ajuste("CambiarIdioma 1"));
        Assert.Equal("Spanish", PlayerPrefs.GetString("Idioma"));
        Assert.Contains("acaChantoLosBiomas: Templado", Partida.Orden("screen"));

        Partida.NuevoJuego(0);
        // NuevoJuego keeps the stored language, so the game's localised texts use it.
        Assert.Equal(SystemLanguage.Spanish, Localization.Language);
        string pantalla = Partida.Orden("screen");
        Assert.Contains("acaChantoLosIdiomas: Español", pantalla);
        Assert.Contains("contamigos: Año 1", pantalla);
        Partida.SinErrores();
    }

    [Theory]
    [InlineData("French", "Français", "French")] // in the list, no table: English texts
    [InlineData("Dutch", "English", "English")]  // not in the list: the first one
    public void UnIdiomaSinTextosCaeAlIngles(string guardado, string enLaLista, string queda)
    {
        // Empezar runs this lambda before the menu loads, so the menu reads the saved language on
        // its first start.
        Partida.Empezar(() => PlayerPrefs.SetString("Idioma", guardado));
        string pantalla = Partida.Orden("screen");
        Assert.Contains("acaChantoLosIdiomas: " + enLaLista, pantalla);
        Assert.Contains("acaChantoLosBiomas: Temperate", pantalla);
        // Only a language missing from the list overwrites the stored value.
        Assert.Equal(queda, PlayerPrefs.GetString("Idioma"));

        Partida.NuevoJuego(0);
        Assert.Contains("acaChantoLosIdiomas: " + enLaLista, Partida.Orden("screen"));
        Partida.SinErrores();
    }

    [Fact]
    public void UnaTeclaReasignadaSeGuardaYSeVeEnElJuego()
    {
        Partida.Empezar();
        // SendText names the label that will show the key. The second StartAssignment is made
        // while forward is still waiting, and it does not take the key, so backward keeps S.
        Partida.Orden("call MenuScript SendText ForwardKeyTexto", "call MenuScript StartAssignment forward",
            "call MenuScript StartAssignment backward", "frames 1", "key down UpArrow", "frames 2", "key up UpArrow");
        Assert.Equal((KeyCode.UpArrow, KeyCode.S), (GameManager.GM.forward, GameManager.GM.backward));
        // The new key is saved by name under forwardKey.
        Assert.Equal("UpArrow", PlayerPrefs.GetString("forwardKey"));
        Assert.Contains("ForwardKeyTexto: UpArrow", Partida.Orden("screen"));
        // RightShift becomes the build-over key, which is checked further down.
        Partida.Orden("call MenuScript SendText sobreconstruTexto", "call MenuScript StartAssignment sobreconstru", "frames 1",
            "key down RightShift", "frames 2", "key up RightShift");
        Assert.Equal("RightShift", PlayerPrefs.GetString("sobreconstruKey"));

        Motor motor = Partida.NuevoJuego(0);
        Assert.Contains("ForwardKeyTexto: UpArrow", Partida.Orden("screen"));
        // Rebinding during the game also updates the Housing button's tooltip, which shows the key
        // in brackets.
        Partida.Orden("call MenuScript SendText houseTexto", "call MenuScript StartAssignment house", "key down Home", "frames 2");
        Assert.Contains(Bucle.Vivos(), g => g.GetComponent<TooltipTrigger>()?.header == "Housing [Home]");

        // building over a road and over a tree takes the build-over key: the rebound one, no longer Left Alt
        var arboles = (from i in Enumerable.Range(0, motor.L) from j in Enumerable.Range(0, motor.L)
                       where motor.mapa[i, j].recurso?.nombreCodigo == "arbol" select (i, j)).Take(2).ToList();
        // The first tree tile gets a road, so the loop tests building over a road and over a tree;
        // an empty answer means the build went through.
        Assert.Equal("", Partida.Orden("build camino " + arboles[0].i + " " + arboles[0].j));
        foreach (var (i, j) in arboles)
        {
            // The key is held only around the build order, so the build sees it as pressed.
            Func<string, string> sobre = tecla => Partida.Orden("key down " + tecla, "build protoCabanha " + i + " " + j, "key up " + tecla);
            // LeftAlt no longer works as the build-over key, so the occupied tile answers "no
            // room".
            Assert.Equal("cannot build protoCabanha: no room\n", sobre("LeftAlt"));
            Assert.Equal("", sobre("RightShift"));
            Assert.Equal("protoCabanha", motor.mapa[i, j].constru.noCod);
        }
        Partida.SinErrores();
    }

    [Fact]
    public void LasTeclasGuardadasSeCarganYReiniciarVuelveALasDeSiempre()
    {
        // Both keys are saved before the menu starts, so GameManager loads them when it starts.
        Partida.Empezar(() => { PlayerPrefs.SetString("rotaleftKey", "Z"); PlayerPrefs.SetString("trenKey", "K"); });
        Assert.Equal((KeyCode.Z, KeyCode.K), (GameManager.GM.rotaLeft, GameManager.GM.train));
        Assert.Contains("rotaLeftTexto: Z", Partida.Orden("screen"));

        // reiniciarKeys restores the defaults Q and T and deletes the saved entries, as the
        // missing trenKey shows.
        Partida.Orden("call MenuScript reiniciarKeys");
        Assert.Equal((KeyCode.Q, KeyCode.T), (GameManager.GM.rotaLeft, GameManager.GM.train));
        Assert.Contains("rotaLeftTexto: Q", Partida.Orden("screen"));
        Assert.False(PlayerPrefs.HasKey("trenKey"));
    }

    [Fact]
    public void LosEnlacesAbrenSuPaginaYSalirCierraElPrograma()
    {
        Partida.Empezar();
        // Console.Out is swapped so the OpenURL lines printed by the link calls are caught; the
        // finally block puts it back even if an order throws.
        TextWriter antes = Console.Out;
        var salida = new StringWriter();
        Console.SetOut(salida);
        try
        {
            // Five links are opened one after another, and salir must stay false until QuitGame is
            // called.
            Partida.Orden("call MainMenu Discord", "call MainMenu Survey", "call MainMenu Lien https://example.org/x",
                "call LinksProtoMenu OnPointerClick textoLinksProto:1", "call LinksProtoMenu OnPointerClick textoLinksProto:2");
            Assert.False(Bucle.salir);
            Partida.Orden("call MainMenu QuitGame");
        }
        finally { Console.SetOut(antes); }
        // Substring(9) drops the nine-character "OpenURL: " prefix, and the addresses must come in
        // the same order as the calls.
        Assert.Equal(new[] { "https://discord.com/invite/placeholder", "https://survey.softhellp.eu/game/1411740/Urbek_City_Builder",
            "https://example.org/x", "https://chat.example/invite/community", "https://store.example/app/city-builder/" },
            salida.ToString().Split('\n').Where(l => l.StartsWith("OpenURL: ")).Select(l => l.Substring(9).Trim()));
        Assert.True(Bucle.salir);
    }
}
