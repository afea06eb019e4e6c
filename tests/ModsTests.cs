/*
 * Checks how mods reach the game and the workshop. Each test builds mod folders under Partida.Mods
 * inside Empezar's antes, so the menu finds them when its scene loads, and often switches them on
 * there through the mod_ preference. It then starts a game and inspects the buildings, upgrade
 * lists and meshes loaded from the mod, or drives the upload command and checks the workshop items
 * and the success or error message. Mod writes the files, Parque builds a one-building
 * newBuildings.txt, Malla reads a loaded mesh, and Subir runs an upload.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ModsTests
{
    /// <summary>
    /// Written unchanged as the .png beside each model's .obj.
    /// </summary>
    static readonly byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg==");

    /// <summary>A mod folder with these text files (name, text) and, for each name in modelos, 3dModels/name.obj and .png.</summary>
    static string Mod(string nombre, string[] modelos, params string[] archivos)
    {
        // The 3dModels folder is always created, even when modelos is empty.
        string dir = Path.Combine(Partida.Mods, nombre);
        Directory.CreateDirectory(Path.Combine(dir, "3dModels"));
        foreach (string m in modelos)
        {
            // A single triangle in OBJ form, three vertices and one face, which is why the loaded
            // meshes are expected to have 3 vertices.
            File.WriteAllText(Path.Combine(dir, "3dModels", m + ".obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
            File.WriteAllBytes(Path.Combine(dir, "3dModels", m + ".png"), png);
        }
        // archivos is read as (path, text) pairs; with an odd count the last path has no text and
        // is skipped, e.g. 5 items write pairs (0,1) and (2,3) only.
        for (int i = 0; i + 1 < archivos.Length; i += 2)
        {
            // Paths like icons/parque.png need their subfolder first.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, archivos[i])));
            File.WriteAllText(Path.Combine(dir, archivos[i]), archivos[i + 1]);
        }
        return dir;
    }

    /// <summary>
    /// updatesFrom becomes the single entry of the updatesFrom array, in the form
    /// building,before|after,building seen in the cases below.
    /// </summary>
    static string Parque(string updatesFrom) =>
        "{\"construs\":[{\"name\":\"Park\",\"codeName\":\"parque\",\"buildable\":true,\"category\":\"servicios\",\"cost\":[{\"rec\":\"dinero\",\"q\":5}]," +
        "\"updatesFrom\":[\"" + updatesFrom + "\"],\"models\":[\"parque,1,1\"]}]}";

    /// <summary>
    /// Takes the last ModelosTodos entry for that building, uses its mod3d index into Figuras3D and
    /// returns that prefab's mesh.
    /// </summary>
    static Mesh Malla(Motor motor, string constru) =>
        motor.Figuras3D[motor.ModelosTodos.Last(m => m.noCodCon == constru).mod3d].GetComponent<MeshFilter>().mesh;

    [Fact]
    public void UnModActivadoEnElMenuTraeSusConstruccionesYModelos()
    {
        Partida.Empezar(() => Mod("Parque", new[] { "parque", "estatua2", "casa2" },
            "newBuildings.txt", Parque("villa,after,villa"), "replace.txt", "x,estatua_a,estatua2\n", "add3dModels.txt", "micasa,casa2,1,1\n", "icons/parque.png", "p"));
        // Activame true is what stores mod_Parque as 1, checked next.
        Partida.Orden("call modScripto Activame true");
        Assert.Equal(1, PlayerPrefs.GetInt("mod_Parque"));
        Motor motor = Partida.NuevoJuego(0);
        Assert.Equal(new[] { "Parque" }, DatosEternos.Instance.modsActivados);
        Motor.ConstruClass parque = motor.cidString2Constru("parque", true);
        Assert.True(parque.construible);
        Assert.NotNull(parque.preview);
        // "villa,after,villa" places parque right after villa in villa's upgrade list.
        Assert.Equal(new[] { "edificio", "villa", "parque", "cabanha" }, motor.cidString2Constru("villa", true).evoluciona);
        Assert.Equal(3, Malla(motor, "parque").vertices.Length);
        // The replace.txt line gives the estatua building the mod's triangle model.
        Assert.Equal(3, Malla(motor, "estatua").vertices.Length);
        // The single add3dModels line is expected to give two ModelosTodos entries for micasa.
        Assert.Equal(2, motor.ModelosTodos.Count(m => m.noCodCon == "micasa"));
        Assert.Equal(3, Malla(motor, "micasa").vertices.Length);
        Partida.SinErrores();
    }

    [Theory]
    [InlineData("villa,before,villa", new[] { "edificio", "parque", "villa", "cabanha" })]
    [InlineData("villa,after,ninguno", new[] { "parque", "edificio", "villa", "cabanha" })]
    [InlineData("ninguno,after,villa", new[] { "edificio", "villa", "cabanha" })] // a building the rules lack: the mod's still comes in
    public void UnaConstruccionDelModSeMeteEntreLasMejorasDeOtra(string updatesFrom, string[] mejoras)
    {
        // The preference is set before the menu loads, so the mod starts switched on without any
        // menu call.
        Partida.Empezar(() => { Mod("Parque", new[] { "parque" }, "newBuildings.txt", Parque(updatesFrom)); PlayerPrefs.SetInt("mod_Parque", 1); });
        Motor motor = Partida.NuevoJuego(0);
        // With "villa,before,villa" parque lands before villa; with "villa,after,ninguno" it lands
        // first in the list.
        Assert.Equal(mejoras, motor.cidString2Constru("villa", true).evoluciona);
        Partida.SinErrores();
    }

    [Fact] // a built-in building barred from the map, a blank line in replace.txt, a train car of decimal length on a comma-decimal system
    public void UnModCargaSusModelosTrasUnaConstruccionQueNoVaEnElMapa()
    {
        Partida.Empezar(() =>
        {
            // Reglas works on a copy of Resources; giving marina an empty mapUnable array is
            // expected to keep it out of this map.
            Partida.Reglas(0, r => r["construs"].AsArray().First(c => (string)c["codeName"] == "marina")["mapUnable"] = new JsonArray(0));
            Mod("Parque", new[] { "parque", "estatua2", "vagon" }, "newBuildings.txt", Parque("villa,after,villa"), "replace.txt", "x,estatua_a,estatua2\n\n", "add3dModels.txt", "tren,vagon,1,1,18.5,0,passenger\n");
            PlayerPrefs.SetInt("mod_Parque", 1);
        });
        CultureInfo sistema = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so the 18.5 in add3dModels has to be read without
        // the current culture; finally puts the culture back even if NuevoJuego throws.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Motor motor;
        try { motor = Partida.NuevoJuego(0); } finally { CultureInfo.CurrentCulture = sistema; }
        Assert.Null(motor.cidString2Constru("marina", true));
        Assert.Equal(3, Malla(motor, "parque").vertices.Length);
        Assert.Equal(3, Malla(motor, "estatua").vertices.Length);
        // 18.5 × 0.11 = 2.035, compared to 3 decimal places; the key is the mod name, 3dModels and
        // the file name without extension.
        Assert.Equal(18.5f * 0.11f, motor.trenesLista["Parque/3dModels/vagon"].largo, 3);
        Partida.SinErrores();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void UnModApagadoNoEntraAlJuego(bool sinMods)
    {
        Partida.Empezar(() => { Mod("Parque", new[] { "parque" }, "newBuildings.txt", Parque("villa,after,villa")); PlayerPrefs.SetInt("mod_Parque", 1); });
        // The mod's row in the menu keeps its toggle as second child; it is on because mod_Parque
        // was preset.
        Assert.True(Partida.Uno<modScripto>().transform.GetChild(1).GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.Contains("Parque", DatosEternos.Instance.modsActivados);
        // Turning the menu's global mods toggle off leaves mod_Parque at 1, as checked next, yet
        // no mod must be loaded.
        if (sinMods) Partida.Menu(true).togleMods.isOn = false;
        else Partida.Orden("call modScripto Activame false");
        Assert.Equal(sinMods ? 1 : 0, PlayerPrefs.GetInt("mod_Parque"));
        Motor motor = Partida.NuevoJuego(0);
        Assert.Empty(DatosEternos.Instance.modsActivados);
        Assert.Null(motor.cidString2Constru("parque", true));
        Partida.SinErrores();
    }

    [Fact]
    public void LimpiarModsApagaLosQueYaNoEstan()
    {
        Partida.Empezar(() =>
        {
            Mod("Queda", new string[0]);
            Mod("Borrado", new string[0]);
            PlayerPrefs.SetInt("mod_Queda", 1);
            PlayerPrefs.SetInt("mod_Borrado", 1);
        });
        // Deleted after the menu has loaded, so mod_Borrado stays 1 until LimpiaMods runs.
        Directory.Delete(Path.Combine(Partida.Mods, "Borrado"), true);
        Partida.Orden("call MainMenu LimpiaMods");
        Assert.Equal(1, PlayerPrefs.GetInt("mod_Queda"));
        Assert.Equal(0, PlayerPrefs.GetInt("mod_Borrado"));
        Partida.NuevoJuego(0);
        Assert.Equal(new[] { "Queda" }, DatosEternos.Instance.modsActivados);
        Partida.SinErrores();
    }

    [Fact]
    public void ElModAllBiomesUnlockedAbreLosMapasBloqueados()
    {
        // A folder named AllBiomesUnlocked with no files in it.
        Partida.Empezar(() => Mod("AllBiomesUnlocked", new string[0]));
        Partida.Orden("call MainMenu MudarBioma 4", "call MainMenu ValidarBiomas 4");
        Assert.False(Partida.Menu(true).pley.interactable);
        // ValidaBiomasDespuesMods re-checks the chosen map once the mod is on.
        Partida.Orden("call modScripto Activame true", "call MainMenu ValidaBiomasDespuesMods");
        Assert.True(Partida.Menu(true).pley.interactable);
        Partida.NuevoJuego(4);
        Partida.SinErrores();
    }

    /// <summary>
    /// Selects dir as the mod folder, calls SubirMod on MainMenuCarga's MainMenu and runs two
    /// frames for the upload to complete; returns the folder that holds published items.
    /// </summary>
    static string Subir(string dir)
    {
        Partida.Orden("folder " + dir, "call MainMenu@MainMenuCarga SubirMod", "frames 2");
        return Path.Combine(Partida.Datos, "workshop");
    }

    [Fact]
    public void SubirUnModLoPublicaEnElTaller()
    {
        string dir = null;
        // dir is set inside antes, so it is known only after Empezar returns.
        Partida.Empezar(() => dir = Mod("Parque", new[] { "parque" }, "description.txt", "A park", "preview.png", "p"));
        Assert.False(Partida.Uno<SteamWorkshop>().mensajeExito.activeSelf);
        string taller = Subir(dir);
        // The upload writes title.txt holding the folder's name.
        Assert.Equal("Parque", File.ReadAllText(Path.Combine(dir, "title.txt")));
        // modNombreID maps each published item id to its mod name.
        var item = Assert.Single(Partida.Uno<SteamWorkshopDownload>().modNombreID);
        Assert.Equal("Parque", item.Value);
        Assert.True(File.Exists(Path.Combine(taller, item.Key.ToString(), "3dModels", "parque.obj")));
        Assert.True(Partida.Uno<SteamWorkshop>().mensajeExito.activeSelf);
        Partida.SinErrores();
    }

    [Fact] // Steam refuses the upload (the player's Steam Cloud is full)
    public void UnEnvioQueSteamRechazaMuestraElErrorYNoElExito()
    {
        string dir = null;
        Partida.Empezar(() => dir = Mod("Parque", new[] { "parque" }, "preview.png", "p"));
        // Makes only the next upload fail with that result.
        Steamworks.SteamUGC.FallarProximoEnvioDePrueba(Steamworks.EResult.k_EResultLimitExceeded);
        Subir(dir);
        SteamWorkshop sw = Partida.Uno<SteamWorkshop>();
        Assert.False(sw.mensajeExito.activeSelf);
        Assert.True(sw.mensajeError.activeSelf);
        Assert.Equal("The mod could not be loaded.", sw.mensajeError.transform.GetChild(0).GetComponent<TMPro.TMP_Text>().text);
    }

    [Fact] // a mod named by digits, as an item id is, chosen outside the mods folder
    public void SubirOtraVezElMismoModActualizaSuItem()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ciudad-pruebas", System.Guid.NewGuid().ToString("N"), "1942");
        // Built under Mods, then moved outside it to its own folder.
        Partida.Empezar(() => { Directory.CreateDirectory(Path.GetDirectoryName(dir)); Directory.Move(Mod("1942", new string[0], "preview.png", "p"), dir); });
        Subir(dir);
        // After a second upload there is still one item, now holding the new replace.txt.
        File.WriteAllText(Path.Combine(dir, "replace.txt"), "x,estatua_a,estatua2\n");
        string taller = Subir(dir);
        var item = Assert.Single(Partida.Uno<SteamWorkshopDownload>().modNombreID);
        Assert.True(File.Exists(Path.Combine(taller, item.Key.ToString(), "replace.txt")));
        Partida.SinErrores();
    }

    [Theory]
    [InlineData(0, "The mod could not be loaded.")]
    [InlineData(1000001, "ERROR: Preview image can not be over 1MB")]
    public void UnModSinVistaPreviaChicaNoSeSube(int bytes, string aviso)
    {
        string dir = null;
        Partida.Empezar(() => dir = Mod("Parque", new string[0]));
        // With 0 bytes no preview.png is written at all; 1000001 bytes is just over the 1MB named
        // in the message.
        if (bytes > 0) File.WriteAllBytes(Path.Combine(dir, "preview.png"), new byte[bytes]);
        Subir(dir);
        Assert.Empty(Partida.Uno<SteamWorkshopDownload>().modNombreID);
        GameObject error = Partida.Uno<SteamWorkshop>().mensajeError;
        Assert.True(error.activeSelf);
        Assert.Equal(aviso, error.transform.GetChild(0).GetComponent<TMPro.TMP_Text>().text);
        // After 100 frames the error message is hidden again.
        Partida.Orden("frames 100");
        Assert.False(error.activeSelf);
    }
}
