// policies, achievements/paths/victory, tutorial/info/links, notices/alerts/minimap, cheats.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Steamworks;
using UnityEngine;
using Xunit;

public class HudTests
{
    /// <summary>A new 40x40 temperate game, after these menu commands.</summary>
    static Motor Juego(params string[] menu)
    {
        // Each call starts fresh with Empezar, so the menu commands given apply to a new menu
        // before the size is set to 40.
        Partida.Empezar();
        Partida.Orden(menu);
        Partida.Orden("call MainMenu MudarTaille 40");
        return Partida.NuevoJuego(0);
    }

    /// <summary>Builds cod at (i, j) as the build tool does (Motor's public calls), if the tile allows it.</summary>
    static bool Poner(Motor m, string cod, int i, int j)
    {
        int cid = m.cidString2int(cod);
        // Roads get their two placement numbers from CualCamino, while other buildings get a
        // placement from cid2figuraX.
        int[] c = m.ConstruccionesTodas[cid].esCamino ? m.CualCamino(i, j, cod, true) : null;
        Motor.EmplazamientoClass fig = c != null ? new Motor.EmplazamientoClass(c[0], c[1], 1, 1, 0, 0, 1, 1) : m.cid2figuraX(cod, i, j, false, true);
        // A null placement, no room, or a biome that forbids the building returns false with
        // nothing built.
        if (fig == null || !m.TieneEspacio(cid, i, j, fig, false) || !m.BiomaPermite(cid, i, j)) return false;
        m.Construir(cid, i, j, fig, true);
        if (c != null) m.ActualizaCaminosAdjyacentes(i, j);
        return true;
    }

    /// <summary>Builds n of cod on free tiles of every other row; answers where.</summary>
    static List<int[]> Poner(Motor m, string cod, int n)
    {
        var donde = new List<int[]>();
        // Scans columns j = 2, 4, … below L - 2 and rows 2..L-3 in each, keeping the first n tiles
        // where a build succeeds. For L = 40, j runs 2..36. Fewer than n fails the assert, so
        // callers always get exactly n tiles.
        for (int j = 2; j < m.L - 2; j += 2)
            for (int i = 2; i < m.L - 2 && donde.Count < n; i++)
                if (Poner(m, cod, i, j)) donde.Add(new[] { i, j });
        Assert.Equal(n, donde.Count);
        return donde;
    }

    /// <summary>
    /// Returns the screen dump's whole line for that object, or '' when it prints none. Tests
    /// compare with '' to mean hidden or empty.
    /// </summary>
    static string Linea(string objeto) => Partida.Orden("screen").Split('\n').FirstOrDefault(l => l.StartsWith(objeto + ": ")) ?? "";
    static politicaClase Pol(Motor m, string cod) => m.InicSc.politicas.First(p => p.codeName == cod);
    static float Tasa(Motor m, string rec) => m.misRecursosAcumulablesTasaX.TryGetValue(m.RecursosAcumulablesX.First(r => r.nombreCodificado == rec), out float v) ? v : 0;
    static bool Bloqueado(Motor m, string modelo) => m.ModelosTodos.First(x => x.archivo == modelo).bloqueado;

    [Fact]
    public void UnaPoliticaDelMenuCambiaLaProduccionDeSusConstruccionesYElBienestar()
    {
        Motor m = Juego();
        Poner(m, "campo", 3);
        float comida = Tasa(m, "comida");
        Partida.Orden("call Control CambiarPolitica subsidioAgricola true", "frames 200");
        Assert.True(Pol(m, "subsidioAgricola").activate);
        Assert.Equal(4, m.cidString2Constru("campo").proAc.First(k => k.Key.nombreCodificado == "comida").Value);
        // With three farms the food rate rises by exactly 3, and the policy costs one point of
        // well-being.
        Assert.Equal(comida + 3, Tasa(m, "comida"));
        Assert.Equal(-1, m.ControlSc.MiVG("bienestar"));
        Assert.Contains("✔ Farm subsidy", Partida.Orden("screen"));

        // The same command with true a second time turns the policy off and restores the rate and
        // well-being.
        Partida.Orden("call Control CambiarPolitica subsidioAgricola true", "frames 200");
        Assert.False(Pol(m, "subsidioAgricola").activate);
        Assert.Equal(comida, Tasa(m, "comida"));
        Assert.Equal(0, m.ControlSc.MiVG("bienestar"));
        Partida.SinErrores();
    }

    [Fact] // a policy whose only building effect is what one extracts changes it in those already built, and back
    public void UnaPoliticaDeExtraccionLlegaALasConstruccionesHechas()
    {
        // Before the program starts, rule set 0 gets an extra mercadoLibre effect that adds 3 to
        // what an aserradero extracts.
        Partida.Empezar(() => Partida.Reglas(0, r => r["policies"].AsArray().First(p => (string)p["codeName"] == "mercadoLibre")["effects"].AsArray().Add(
            JsonNode.Parse("{\"isBuilding\": true, \"isExploitation\": true, \"building\": \"aserradero\", \"addition\": true, \"value\": 3}"))));
        Partida.Orden("call MainMenu MudarTaille 40");
        Motor m = Partida.NuevoJuego(0);
        int[] a = Poner(m, "aserradero", 1)[0];
        // The sawmill's extraction record is looked up once by its tile and read after each
        // toggle, so it changes in place: 2, then 2 + 3 = 5, then 2 again.
        Motor.RecursosExplotando aserradero = m.misNaturalezaExplotada2.Single(e => e.Key.x == a[0] && e.Key.y == a[1]).Value;
        Assert.Equal(2, aserradero.cuantoExtrae);
        Partida.Orden("call Control CambiarPolitica mercadoLibre true");
        Assert.Equal(5, aserradero.cuantoExtrae);
        Partida.Orden("call Control CambiarPolitica mercadoLibre true");
        Assert.Equal(2, aserradero.cuantoExtrae);
        Partida.SinErrores();
    }

    [Fact]
    public void UnImpuestoSumaALaTasaYMultiplicaLaProduccion()
    {
        Motor m = Juego();
        Poner(m, "cabanha", 2);
        float dinero = Tasa(m, "dinero");
        // Two cabins are built first. The tax adds 5 to the money rate and sets the production
        // multiplier for goods to -10, and toggling it again undoes both.
        Partida.Orden("call Control CambiarPolitica impuestoBienes true");
        Assert.Equal(dinero + 5, Tasa(m, "dinero"));
        Assert.Equal(-10, m.multiplicadorProduccion["bienes"]);
        Partida.Orden("call Control CambiarPolitica impuestoBienes true");
        Assert.Equal(dinero, Tasa(m, "dinero"));
        Assert.Equal(0, m.multiplicadorProduccion["bienes"]);
    }

    [Theory] // the incompatibility is written on one side only
    [InlineData("subsidioAgricola", "impuestoBienes")]
    [InlineData("impuestoBienes", "subsidioAgricola")]
    public void UnaPoliticaIncompatibleConOtraActivaSeRechaza(string primera, string segunda)
    {
        Motor m = Juego();
        // Whichever policy is asked for second is refused, with a notice starting 'Incompatible
        // with'.
        Partida.Orden("call Control CambiarPolitica " + primera + " true", "call Control CambiarPolitica " + segunda + " true");
        Assert.True(Pol(m, primera).activate);
        Assert.False(Pol(m, segunda).activate);
        Assert.StartsWith("textoAviso: Incompatible with", Linea("textoAviso"));
    }

    [Fact] // Motor.ActivaPoliticaAsociadaConstruccion
    public void LaPoliticaDeUnaConstruccionLlegaYSeVaConElla()
    {
        Motor m = Juego();
        int[] feria = Poner(m, "feria", 1)[0];
        // Building a street market switches its policy on. While a second market stands, removing
        // the first keeps the policy on.
        Assert.True(Pol(m, "mercadoLibre").activate);
        int[] otra = Poner(m, "feria", 1)[0];
        m.Destruir(feria[0], feria[1], true, true);
        Assert.True(Pol(m, "mercadoLibre").activate);
        m.Destruir(otra[0], otra[1], true, true);
        Assert.Equal(0, m.cidString2Constru("feria").nHay);
        Assert.False(Pol(m, "mercadoLibre").activate);
        int[] tercera = Poner(m, "feria", 1)[0];
        // The player turns the policy off while the third market stands, and bulldozing that
        // market afterwards must not turn it back on.
        Partida.Orden("call Control CambiarPolitica mercadoLibre true", $"bulldoze {tercera[0]} {tercera[1]}");
        Assert.False(Pol(m, "mercadoLibre").activate); // turned off by the player, it stays off
    }

    [Theory] // Motor.ActivaPoliticasRegionales
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void LaPoliticaRegionalSoloExisteEnSuRegion(int region, bool activa)
    {
        Motor m = Juego("call MainMenu MudarRegion " + region);
        // Region 1 starts with the regional tradition on, shown on screen and adding 10 to the
        // food multiplier. Region 2 has none of it.
        Assert.Equal(activa, Pol(m, "tradicionRegional").activate);
        Assert.Equal(activa, Partida.Orden("screen").Contains("Regional tradition"));
        Assert.Equal(activa ? 10f : 0f, m.multiplicadorProduccion.GetValueOrDefault("comida"));
    }

    [Fact]
    public void UnaCiudadSubeElCaminoPorEstrellasYGana()
    {
        Motor m = Juego();
        Poner(m, "villa", 4);
        Partida.Orden("frames 250");
        // Four villas and 250 frames give the first prosperity star: villa_p opens, edificio_p
        // stays locked and no victory is recorded yet.
        Assert.Equal("prosperidad", m.pathTipo);
        Assert.Equal(1, m.pathEstrellas);
        Assert.False(Bloqueado(m, "villa_p"));
        Assert.True(Bloqueado(m, "edificio_p"));
        Assert.Contains("Prosperity: level 1 reached. House: unlocked", Linea("textoArriba"));
        Assert.Equal(0, PlayerPrefs.GetInt("Victoria_0_prosperidad", 0));

        Poner(m, "villa", 36);
        Poner(m, "campo", 7);
        Partida.Orden("frames 200");
        // 36 more villas and 7 farms reach star 3. This opens edificio_p and sets one achievement
        // key per star plus the victory key.
        Assert.Equal(3, m.pathEstrellas);
        Assert.False(Bloqueado(m, "edificio_p"));
        Assert.All(new[] { 1, 2, 3 }, n => Assert.Equal(1, PlayerPrefs.GetInt("logrito_0_prosperidad_" + n)));
        Assert.Equal(1, PlayerPrefs.GetInt("Victoria_0_prosperidad"));
        // Victory writes exactly one .urt file. Read back, it holds the path and stars, and its
        // points and counter match what PlayerPrefs stored.
        Motor.GameTerminado fin = GuardaCarga.LoadPlayerTerminado(Directory.GetFiles(Partida.Datos + "/saves", "*.urt").Single());
        Assert.Equal(("prosperidad", 3), (fin.pathTipo, fin.nEstrellas));
        Assert.InRange(fin.poblacion, 300, 320);
        Assert.Equal(fin.puntos, PlayerPrefs.GetInt("Puntos_0"));
        Assert.Equal((int)fin.contador, PlayerPrefs.GetInt("Tiempo_0"));
        Assert.StartsWith("textoVictoria: <b>Victory!</b> | Points: " + fin.puntos, Linea("textoVictoria"));
        Assert.Superset(new HashSet<string> { "VILLAS", "TEMPERADO_1" }, SteamUserStats.logros);
        // Winning on the path does not end the game, unlike the demo limit below.
        Assert.False(m.gameOver);
        Partida.SinErrores();
    }

    [Fact]
    public void LasEstrellasGanadasAntesAbrenSusModelosAlEmpezar()
    {
        // A first prosperity star stored in PlayerPrefs opens villa_p as the game starts, with
        // nothing built.
        Partida.Empezar(() => PlayerPrefs.SetInt("logrito_0_prosperidad_1", 1));
        Partida.Orden("call MainMenu MudarTaille 40");
        Motor m = Partida.NuevoJuego(0);
        Assert.False(Bloqueado(m, "villa_p"));
        Assert.True(Bloqueado(m, "edificio_p"));
    }

    [Fact] // Motor.TerminaPrologue
    public void ElDemoTerminaAlLlegarAlLimiteDePoblacion()
    {
        Motor m = Juego();
        m.prologue = true;
        // Demo mode with a limit of 30: four villas pass it, ending the game with a victory text
        // and one .urt file.
        m.poblacionLimite = 30;
        Poner(m, "villa", 4);
        Partida.Orden("frames 200");
        Assert.True(m.gameOver);
        Assert.Contains("Victory!", Linea("textoVictoria"));
        Assert.Single(Directory.GetFiles(Partida.Datos + "/saves", "*.urt"));
        float mes = m.ControlSc.contador;
        Partida.Orden("frames 250");
        Assert.Equal(mes, m.ControlSc.contador);
    }

    [Fact]
    public void ElTutorialAvanzaRetrocedeYSeCierraConSusEnlaces()
    {
        Motor m = Juego();
        // Step 1 of 3 has no back link. Three cabins and 61 frames move the tutorial to step 2,
        // which shows link 0 back.
        Assert.Contains("3 cabins will grow. | 1/3<", Linea("textoTutorial"));
        Poner(m, "cabanha", 3);
        Partida.Orden("frames 61");
        Assert.Contains("houses need services. | <link=0><u>«</u></link>  2/3<", Linea("textoTutorial"));
        Partida.Orden("call LinksTutorial OnPointerClick textoTutorial:0");
        // Back on step 1 a forward link 1 appears, and following it returns to step 2.
        Assert.Contains("3 cabins will grow. | 1/3  <link=1>", Linea("textoTutorial"));
        Partida.Orden("call LinksTutorial OnPointerClick textoTutorial:1");
        Assert.Contains("2/3<", Linea("textoTutorial"));

        Poner(m, "minimercado", 1);
        // A mini-market moves the tutorial to step 3 at once, without frames, and 61 more frames
        // keep it there.
        Assert.Contains("close the tutorial. | <link=0><u>«</u></link>  3/3  <link=1>", Linea("textoTutorial"));
        Partida.Orden("frames 61");
        Assert.Contains("3/3", Linea("textoTutorial"));
        Partida.Orden("call LinksTutorial OnPointerClick textoTutorial:1");
        Assert.Equal("", Linea("textoTutorial"));
        Partida.SinErrores();
    }

    [Fact]
    public void ElPanelDeInfoSigueLosEnlacesYVuelveAtras()
    {
        Motor m = Juego();
        int[] v = Poner(m, "villa", 1)[0];
        // Opens the villa tile's info. The text counts mini-markets within 5 tiles, and the back
        // button starts hidden.
        Partida.Orden($"call Control TextoInformativoYeyuna {v[0]} {v[1]} false -1 false");
        Assert.Contains("<b>House</b>", Linea("textoInfo"));
        Assert.Contains("You have 0 / 1 Mini-market within 5 tiles", Linea("textoInfo"));
        Assert.False(m.ControlSc.textoHistoricoAtras.activeSelf);

        // Following a link shows that building's page and reveals the back button. Going back
        // restores House and leaves a one-entry history.
        Partida.Orden("call LinksInfoPost@textoInfo OnPointerClick textoInfo:minimercado");
        Assert.Contains("<b>Mini-market</b>", Linea("textoInfo"));
        Assert.Contains("Unlocked by:</b> Population 10", Linea("textoInfo"));
        Assert.True(m.ControlSc.textoHistoricoAtras.activeSelf);
        Partida.Orden("call LinksInfoPost@textoHistoricoAtras OnPointerClick textoHistoricoAtras:atras");
        Assert.Contains("<b>House</b>", Linea("textoInfo"));
        Assert.Equal(new[] { "villa" }, m.ControlSc.historiaClics);
        Assert.False(m.ControlSc.textoHistoricoAtras.activeSelf);

        Partida.Orden("call LinksInfoPost@textoUrbepedia OnPointerClick textoUrbepedia:feria");
        Assert.Contains("<b>Street market</b>", Linea("textoInfo"));
        Partida.Orden("frames 610");
        Assert.Contains("Street market", Linea("textoInfo"));
        Partida.SinErrores();
    }

    [Fact]
    public void UnCaminoSueltoAvisaPonePinYElEnlaceLlevaLaCamara()
    {
        Motor m = Juego("call MainMenu SetAlertas false");
        // Tiles (1..30, 1..38) are searched for nine free tiles along i starting there, so t[0] +
        // 8 stays within 38.
        int[] a = Enumerable.Range(0, 30 * 38).Select(k => new[] { 1 + k % 30, 1 + k / 30 })
            .First(t => Enumerable.Range(0, 9).All(d => m.mapa[t[0] + d, t[1]].tipoEsc == Motor.TipoEscaque.nada));
        // Roads at offsets 0-2 and 6-8 leave a three-tile gap, giving two pieces that do not
        // connect.
        foreach (int d in new[] { 0, 1, 2, 6, 7, 8 }) Assert.True(Poner(m, "camino", a[0] + d, a[1]));
        // Polls in steps of 10 frames, up to 600, until the top notice appears.
        for (int n = 0; n < 60 && Linea("textoArriba") == ""; n++) Partida.Orden("frames 10");
        string aviso = Linea("textoArriba");
        Assert.Contains("A road is not connected <b><u><LINK=", aviso);
        // The link id is the text between '<LINK=' and the next '>'. After clicking it, a ray
        // along the Motor's forward axis must land on tile i_j.
        string link = aviso.Split("<LINK=")[1].Split('>')[0];
        Assert.Empty(GameObject.FindGameObjectsWithTag("alerta")); // alerts off in the menu: the new pins hidden

        Partida.Orden("call LinksGOTO OnPointerClick textoArriba:" + link);
        Physics.Raycast(m.transform.position, m.transform.forward, out RaycastHit hit, 1000f);
        Assert.Equal(link, m.xtoi(hit.point.x) + "_" + m.xtoi(hit.point.z));

        // Turning alerts on shows the pins, and turning them off again hides that same object.
        Partida.Orden("call Motor SetAlertas true");
        GameObject pin = GameObject.FindGameObjectsWithTag("alerta").First();
        Partida.Orden("call Motor SetAlertas false");
        Assert.False(pin.activeSelf);
    }

    [Fact]
    public void LosAvisosDuranSuTiempoYArribaQuedanLosSeisUltimos()
    {
        Juego();
        Partida.Orden("call Control Avisar hola 2");
        // aviso0 lasts 1 and the others 5. Only the six newest stay on top, newest first, so
        // aviso0 is already gone.
        for (int k = 0; k < 7; k++) Partida.Orden("call Control AvisarArriba aviso" + k + " " + (k == 0 ? 1 : 5) + " 2AC53D false");
        Partida.Orden("call Control AvisarMod uno<p>dos");
        Assert.Equal("textoAviso: hola", Linea("textoAviso"));
        // <p> splits a mod notice into parts joined by ' | ', with a trailing separator.
        Assert.Equal("textoMod: uno | dos | ", Linea("textoMod"));
        Assert.StartsWith("textoArriba: <color=#2AC53D>aviso6</color> | <color=#2AC53D>aviso5", Linea("textoArriba"));
        Assert.DoesNotContain("aviso0", Linea("textoArriba"));
        Partida.Orden("frames 42");
        // After 42 frames the plain notice has expired while aviso1 remains, and 65 more frames
        // clear the top line.
        Assert.Equal("", Linea("textoAviso"));
        Assert.Contains("aviso1", Linea("textoArriba"));
        Partida.Orden("frames 65");
        Assert.Equal("", Linea("textoArriba"));
    }

    [Fact]
    public void ElMinimapaDestellaLasConstruccionesDelTipoMostrado()
    {
        Motor m = Juego();
        // Two cabins and a farm are built. Showing a cabin's info makes the cabins flash white on
        // the minimap, but not the farm.
        List<int[]> tiles = Poner(m, "cabanha", 2).Concat(Poner(m, "campo", 1)).ToList();
        Partida.Orden($"call Control TextoInformativoYeyuna {tiles[0][0]} {tiles[0][1]} false -1 false");
        SpriteRenderer[] cuadros = tiles.Select(t => m.mapa[t[0], t[1]].Objeto.GetComponentInChildren<SpriteRenderer>()).ToArray();
        Color[] antes = cuadros.Select(s => s.color).ToArray();
        for (int n = 0; n < 100 && !cuadros[0].color.Equals(Color.white); n++) Partida.Orden("frames 1");
        Assert.Equal(new[] { true, true, false }, cuadros.Select(s => s.color.Equals(Color.white)));
        Partida.Orden("frames 25");
        // 25 frames later every sprite has its color from before the flash.
        Assert.Equal(antes, cuadros.Select(s => s.color));
    }

    [Theory]
    [InlineData("call MainMenu CambiarNombreCiudad rockgame", true)]
    [InlineData("call MainMenu MudarRecursosInciales 4", true)]
    [InlineData("call MainMenu MudarRecursosInciales 3", false)]
    public void LasTrampasDelMenuDanTodoGratisYDesbloqueado(string trampa, bool gratis)
    {
        // The name rockgame and initial-resources option 4 turn on free mode, while option 3 does
        // not.
        Motor m = Juego(trampa);
        Partida.Orden("frames 100");
        Assert.Equal(gratis, m.gratis);
        // Free mode makes the workshop possible and the runway affordable, while estatua and
        // estacion are never among the possible buildings.
        Assert.Equal(gratis, m.construsPosibles.Any(c => c.noCod == "taller"));
        Assert.Equal(gratis, m.TieneRecursosAcumulables(m.cidString2int("aerodromoPista"), 1000));
        Assert.DoesNotContain(m.construsPosibles, c => c.noCod == "estatua" || c.noCod == "estacion");
    }

    [Fact]
    public void LasTrampasDelJuegoLlenanDesbloqueanYBorran()
    {
        Motor m = Juego();
        Partida.Orden("call Motor CambiarPreDesbloquear true", "frames 200");
        // Pre-unlocking shows the workshop but does not make it possible, and its build button is
        // not clickable.
        Assert.Contains(m.construsVisibles, c => c.noCod == "taller");
        Assert.DoesNotContain(m.construsPosibles, c => c.noCod == "taller");
        Assert.False(Bucle.Vivos().Single(g => g.GetComponent<TooltipTrigger>()?.header == "Workshop" && g.GetComponent<UnityEngine.UI.Button>() != null).GetComponent<UnityEngine.UI.Button>().interactable);
        Partida.Orden("call Motor GanarTodosLosRecursos");
        // Every stock is filled to its storage.
        Assert.All(m.RecursosAcumulablesX, r => Assert.Equal(m.misStorage[r], m.misRecursosAcumulablesX[r]));
        GameObject[] bloques = GameObject.FindGameObjectsWithTag("bloque");
        Assert.NotEmpty(bloques);
        Partida.Orden("call Motor BorrarTodoElMapa", "frames 1");
        // Clearing the map destroys each bloque object, and Unity's == null is true for destroyed
        // objects.
        Assert.All(bloques, g => Assert.True(g == null));
    }
}
