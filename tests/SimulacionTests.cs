/*
 * These xUnit tests play whole games through Partida's text orders and check Motor's state and the
 * text the host prints. Each test starts a fresh 40 x 40 game with Nuevo, then places roads and
 * zones with bulldoze and build orders. Time moves on either through "frames" orders or by calling
 * Motor.ActualizaConstruccion on one tile directly, which runs a tile's update without waiting for
 * Motor's own pass. The tests then read the map, resource stocks and rates, global variables,
 * tooltips and the output of "screen" and "hover", and each one ends by requiring
 * Partida.SinErrores.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// month tick, city evolution, global variables and tooltips, place and bulldoze, traffic.
public class SimulacionTests
{
    /// <summary>A new game of map 0, 40 x 40, without sea or river (menu lines run before PlayGame).</summary>
    static Motor Nuevo(params string[] menu) => Nuevo(null, menu);

    /// <summary>The same, after reglas (Empezar's antes) changes the rules.</summary>
    static Motor Nuevo(System.Action reglas, params string[] menu)
    {
        // A null reglas, passed by the shorter overload, leaves the rules as they are.
        Partida.Empezar(reglas);
        // These fixed settings run before the test's own menu lines, so a test's line such as
        // "MudarMar 1" overrides the one here.
        Partida.Orden("call MainMenu MudarBioma 0", "call MainMenu MudarTaille 40", "call MainMenu MudarMar 0", "call MainMenu MudarRio 0");
        Partida.Orden(menu);
        // The Motor is looked up only after PlayGame and two frames have run.
        Partida.Orden("call MainMenu PlayGame", "frames 2");
        return Partida.Uno<Motor>();
    }

    /// <summary>The player's clicks: bulldoze the tile (a tree may stand there), then build; answers what the host prints.</summary>
    static string Hacer(string codigo, int i, int j) => Partida.Orden("bulldoze " + i + " " + j, "build " + codigo + " " + i + " " + j);

    /// <summary>
    /// Rec turns a resource code into its index and then into its resource object; Stock and Tasa
    /// key their dictionaries by that object, and Tasa answers 0 when the resource has no rate
    /// entry instead of throwing.
    /// </summary>
    static Motor.RecursosAcumulablesClass Rec(Motor m, string codigo) => m.RecursosAcumulablesX[m.recursoAcumulableString2int(codigo)];
    static float Stock(Motor m, string codigo) => m.misRecursosAcumulablesX[Rec(m, codigo)];
    static float Tasa(Motor m, string codigo) => m.misRecursosAcumulablesTasaX.TryGetValue(Rec(m, codigo), out float t) ? t : 0;

    /// <summary>A road along j = 20 from i = 10 to 14, a farm zone south of it and housing zones north, each grown by Motor's update.</summary>
    static void Pueblo(Motor m, int casas)
    {
        // An empty answer from the host means the order succeeded; refusals come back as a "cannot
        // build ..." line, as the later tests show.
        for (int i = 10; i <= 14; i++) Assert.Equal("", Hacer("camino", i, 20));
        Assert.Equal("", Hacer("protoCampo", 10, 19));
        // Updating the tile directly makes the farm zone grow at once; the first test checks that
        // protoCampo has become campo.
        m.ActualizaConstruccion(0, 10, 19);
        Partida.Orden("frames 201"); // a month: the farm's food becomes a rate the cabins can count on
        // Cabins go at i = 10 up to 10 + casas - 1 along j = 21, so casas = 0 builds none and
        // casas = 3 fills 10 to 12.
        for (int i = 10; i < 10 + casas; i++)
        {
            Assert.Equal("", Hacer("protoCabanha", i, 21));
            m.ActualizaConstruccion(0, i, 21);
        }
    }

    /// <summary>
    /// Only vehicles whose tipo is set are counted, taken from every live object's components.
    /// </summary>
    static System.Collections.Generic.List<Vehiculo> Vehiculos() =>
        Bucle.Vivos().SelectMany(g => g.GetComponents<MonoBehaviour>().OfType<Vehiculo>()).Where(v => v.tipo != null).ToList();

    [Fact]
    public void CadaMesSumaLaProduccionYAvanzaLaFecha()
    {
        Motor m = Nuevo();
        Pueblo(m, 0);
        Assert.Equal("campo", m.mapa[10, 19].constru.noCod);
        float comida = Stock(m, "comida");
        Assert.Contains("contamigos: Year 1,  April", Partida.Orden("screen"));
        Partida.Orden("frames 201");
        // Pueblo's month has already turned the farm into a +3 food rate, so one more month of 201
        // frames adds exactly 3 to the stock.
        Assert.Equal(comida + 3, Stock(m, "comida"));
        Partida.Orden("frames 60");
        string despues = Partida.Orden("screen");
        Assert.Contains("contamigos: Year 1,  May", despues);
        // The food line shows the new stock, the storage of 170 and the +3 rate in green.
        Assert.Contains("food: " + (comida + 3) + "/170 <color=#69FF69>+3", despues);
        Partida.SinErrores();
    }

    [Fact]
    public void ElMesTopaEnElAlmacenNoBajaDeCeroYDaUnTrabajoMinimo()
    {
        Motor m = Nuevo("call MainMenu CambiarNombreCiudad rockgame");
        Pueblo(m, 1);
        // With the farm gone, the single cabin's food need is the only rate left, which gives the
        // -1 below.
        Partida.Orden("bulldoze 10 19");
        Assert.Equal(-1, Tasa(m, "comida"));
        Assert.Equal(2, Tasa(m, "trabajo0"));
        // Food is set to 0, so this month's -1 would take it negative; the check below expects it
        // to stay at 0.
        m.misRecursosAcumulablesX[Rec(m, "comida")] = 0;
        m.misRecursosAcumulablesX[Rec(m, "trabajo0")] = 50;
        float dinero = Stock(m, "dinero");
        Partida.Orden("frames 201");
        Assert.Equal(0, Stock(m, "comida"));
        Assert.Equal(54, Stock(m, "trabajo0")); // 50 + 5 (the minimum), kept to the storage of 54
        // Money is expected to grow by exactly 1 over the same month.
        Assert.Equal(dinero + 1, Stock(m, "dinero"));
        Partida.SinErrores();
    }

    [Fact]
    public void ElMesGuardaSoloCadaTantosAnos()
    {
        Motor m = Nuevo();
        Partida.Orden("call Motor CambiarAutoSaveFreq 0");
        string carpeta = Partida.Datos + DatosEternos.Instance.caminho;
        // Setting the counter puts the next month on the count where a save falls due.
        m.ControlSc.contador = 11; // the new game began at 0: the next month is the 12th
        Partida.Orden("frames 201");
        // One month adds one autosave file, and the month after adds none, so saving happens only
        // on some months.
        Assert.Single(Directory.GetFiles(carpeta, "*autosave.urk"));
        Partida.Orden("frames 201");
        Assert.Single(Directory.GetFiles(carpeta, "*autosave.urk"));
        Partida.SinErrores();
    }

    [Fact]
    public void ElMesPasaElTutorialDeServiciosHechoAntes()
    {
        Motor m = Nuevo("call MainMenu CambiarNombreCiudad rockgame");
        // The mini-market stands on the road before the town is built, and the month then marks
        // both tutorial steps done.
        Assert.Equal("", Hacer("camino", 12, 20));
        Assert.Equal("", Hacer("minimercado", 12, 19));
        Pueblo(m, 3);
        // Before the month has passed, the services step is still undone even though its building
        // already exists.
        Assert.False(m.InicSc.tutorial[1].done);
        Partida.Orden("frames 201");
        Assert.True(m.InicSc.tutorial[0].done);
        Assert.True(m.InicSc.tutorial[1].done);
        Partida.SinErrores();
    }

    [Fact]
    public void LasZonasCrecenConElPasoDelTiempo()
    {
        Motor m = Nuevo();
        for (int i = 10; i <= 12; i++) Assert.Equal("", Hacer("camino", i, 20));
        Assert.Equal("", Hacer("protoCampo", 10, 19));
        Assert.Equal("", Hacer("protoCabanha", 11, 21));
        Partida.Orden("frames 1700"); // three rounds of Motor's updates over the map
        Assert.Equal("campo", m.mapa[10, 19].constru.noCod);
        Assert.Equal("cabanha", m.mapa[11, 21].constru.noCod);
        // One cabin gives a population of 4, the cabin density used in the well-being sum below.
        Assert.Contains("Population: 4", Partida.Orden("screen"));
        Partida.SinErrores();
    }

    [Fact]
    public void SinCaminoSeImpacientaSeMarcaYSeAbandona()
    {
        Motor m = Nuevo();
        Pueblo(m, 1);
        Assert.Equal("cabanha", m.mapa[10, 21].constru.noCod);
        // Removing both road tiles next to it cuts the cabin at (10, 21) off from any road.
        Partida.Orden("bulldoze 10 20", "bulldoze 11 20");
        for (int k = 0; k < 5; k++) m.ActualizaConstruccion(0, 10, 21);
        // Each direct update takes one from the tile's patience: five updates give -5.
        Assert.Equal(-5, m.mapa[10, 21].miPaciencia);
        Assert.True(m.TieneAlerta(10, 21));
        // The alert stands at 4 world units per tile: (10, 21) becomes x = 40 and z = 84.
        Assert.Matches(@"^alerta\(Clone\) \(40\.00, [\d.]+, 84\.00\) shown$", Partida.Orden("objects MiraDeFrente").Trim());
        // Six more updates, eleven in all, turn the cabin into an abandoned building.
        for (int k = 0; k < 6; k++) m.ActualizaConstruccion(0, 10, 21);
        Assert.Equal("abandonado", m.mapa[10, 21].constru.noCod);
        // The abandonment message appears on screen only after a frame has run.
        Partida.Orden("frames 1");
        Assert.Contains("Cabin was abandoned: its needs were not met", Partida.Orden("screen"));
        Partida.SinErrores();
    }

    [Fact]
    public void UnCaminoSueltoAvisaYSeQuita()
    {
        Motor m = Nuevo();
        for (int i = 10; i <= 12; i++) Assert.Equal("", Hacer("camino", i, 20));
        Partida.Orden("bulldoze 11 20", "frames 201");
        // Once the middle road tile is gone, the tile at i = 12 has no connectivity while the one
        // at i = 10 keeps 1.
        Assert.Equal(0, m.mapa[12, 20].conectividad);
        Assert.Equal(1, m.mapa[10, 20].conectividad);
        // Eleven updates of the loose tile clear it, and the connected tile at i = 10 is left as a
        // road.
        for (int k = 0; k < 11; k++) m.ActualizaConstruccion(0, 12, 20);
        Assert.Equal(Motor.TipoEscaque.nada, m.mapa[12, 20].tipoEsc);
        Assert.Equal(Motor.TipoEscaque.camino, m.mapa[10, 20].tipoEsc);
        Partida.Orden("frames 1");
        Assert.Contains("A road is not connected", Partida.Orden("screen"));
        Partida.SinErrores();
    }

    [Fact]
    public void LosArbolesRebrotanJuntoAOtros()
    {
        Motor m = Nuevo();
        // The search runs from 1 to L - 2, so the neighbour at i + 1 stays on the map. It looks
        // for an empty tile whose neighbour at i + 1 holds a tree of the same biome.
        var vacio = Enumerable.Range(1, m.L - 2).SelectMany(i => Enumerable.Range(1, m.L - 2).Select(j => (i, j)))
            .First(e => m.mapa[e.i, e.j].tipoEsc == Motor.TipoEscaque.nada && m.mapa[e.i + 1, e.j].recurso?.nombreCodigo == "arbol" && m.mapa[e.i, e.j].bioma == m.mapa[e.i + 1, e.j].bioma);
        // The loop is capped at 300 updates and stops as soon as the tile is no longer empty.
        for (int k = 0; k < 300 && m.mapa[vacio.i, vacio.j].tipoEsc == Motor.TipoEscaque.nada; k++) m.ActualizaConstruccion(0, vacio.i, vacio.j);
        Assert.Equal("arbol", m.mapa[vacio.i, vacio.j].recurso.nombreCodigo);
        Assert.Equal(Motor.TipoEscaque.naturaleza, m.mapa[vacio.i, vacio.j].tipoEsc);
        Partida.SinErrores();
    }

    [Fact]
    public void LaPoblacionYSusOrigenesSeMuestran()
    {
        Motor m = Nuevo();
        Pueblo(m, 3);
        Partida.Orden("frames 101");
        // Three cabins of density 4 give a population of 12.
        Assert.Equal(12, m.ControlSc.MiVG("poblacion"));
        string pantalla = Partida.Orden("screen");
        Assert.Contains("Population: 12", pantalla);
        Assert.Contains("Well-being: 1", pantalla);
        Assert.DoesNotContain("Pollution", pantalla);
        var cajitas = Bucle.Vivos().Where(g => g.name == "cajita(Clone)").ToList();
        // Several objects share the name cajita(Clone), so the #n suffix picks the one at that
        // index among the live ones, here the first resource box.
        string comida = Partida.Orden("hover cajita(Clone)#" + cajitas.IndexOf(m.ControlSc.listaCadaRecursoSlike[0]));
        Assert.Contains("3:      Farm", comida);
        // Three cabins at -1 food each show as -3, against the farm's +3.
        Assert.Contains("-3</color>:      Cabin", comida);
        string poblacion = Partida.Orden("hover cajita(Clone)#" + cajitas.IndexOf(m.ControlSc.listaCadaVGSlike[0]));
        Assert.StartsWith("header: Population\n", poblacion);
        Assert.Contains("12:      Cabin", poblacion);
        Partida.SinErrores();
    }

    [Fact]
    public void ElBienestarPesaLaFelicidadYSumaServiciosYPoliticas()
    {
        Motor m = Nuevo("call MainMenu CambiarNombreCiudad rockgame");
        Pueblo(m, 3);
        Assert.Equal("", Hacer("feria", 13, 21));
        // Clearing i = 12..15 and j = 17..19 frees the ground for the 2 x 2 workshop at (13, 18).
        for (int i = 12; i <= 15; i++) for (int j = 17; j <= 19; j++) Partida.Orden("bulldoze " + i + " " + j);
        Assert.Equal("", Hacer("taller", 13, 18));
        // west of the road: two houses (density 8, happiness 2) by a mini-market, too far from the street market to become apartments
        for (int i = 4; i <= 9; i++) Assert.Equal("", Hacer("camino", i, 20));
        Assert.Equal("", Hacer("minimercado", 4, 21));
        Assert.Equal("", Hacer("villa", 5, 21));
        Assert.Equal("", Hacer("villa", 6, 21));
        Partida.Orden("frames 101");
        // (3 cabins x density 4 x happiness 1 + 2 houses x 8 x 2) / 28 = 1.6 + street market 2 per thousand of at least 100 + free market policy 1
        Assert.Equal(4.6f, m.ControlSc.MiVG("bienestar"), 3);
        // The workshop is the only polluter here, giving the 5 shown on screen.
        Assert.Equal(5, m.ControlSc.MiVG("contaminacion"));
        string pantalla = Partida.Orden("screen");
        // The population of 28 is 3 cabins x 4 plus 2 houses x 8.
        Assert.Contains("Population: 28", pantalla);
        Assert.Contains("Well-being: 4.6", pantalla);
        Assert.Contains("Pollution: 5", pantalla);
        // The well-being tooltip is read from the second global-variable box.
        string bienestar = m.ControlSc.listaCadaVGSlike[1].GetComponent<TooltipTrigger>().content;
        Assert.Contains("Street market (x1) (+2 per thousand)", bienestar);
        Assert.Contains("policies", bienestar);
        Partida.SinErrores();
    }

    [Fact]
    public void ConstruirCobraCuentaYUneCaminosYDemolerLoDeshace()
    {
        Motor m = Nuevo();
        float dinero = Stock(m, "dinero");
        Assert.Equal("", Hacer("camino", 10, 20));
        Assert.Equal("", Hacer("camino", 11, 21));
        Assert.Equal("", Hacer("camino", 11, 20));
        Assert.Equal(Motor.TipoEscaque.camino, m.mapa[11, 20].tipoEsc);
        // The tile at (11, 20) touches roads at (10, 20) and (11, 21), so its shape must be one of
        // the corner figures.
        Assert.Contains(m.mapa[11, 20].emplazamiento.figura, m.caminos2figura["camino"][2]); // a corner joining both
        Assert.Equal("", Hacer("protoCampo", 12, 20));
        // The three roads and the farm zone cost 4 money in all.
        Assert.Equal(dinero - 4, Stock(m, "dinero"));
        Assert.Equal(3, m.cidString2Constru("camino").nHay);
        m.ActualizaConstruccion(0, 12, 20);
        Assert.Equal(3, Tasa(m, "comida"));
        Partida.Orden("call Control TextoInformativoYeyuna 5 5 false -1 false", "bulldoze 12 20"); // the click points at its tile
        Assert.Equal(Motor.TipoEscaque.nada, m.mapa[12, 20].tipoEsc);
        // Demolishing the farm takes its count back to 0 and removes its food rate.
        Assert.Equal(0, m.cidString2Constru("campo").nHay);
        Assert.Equal(0, Tasa(m, "comida"));
        // The first natural tile found, scanning i and then j, is bulldozed to check that nature
        // can be cleared too.
        var arbol = Enumerable.Range(0, m.L).SelectMany(i => Enumerable.Range(0, m.L).Select(j => (i, j))).First(e => m.mapa[e.i, e.j].tipoEsc == Motor.TipoEscaque.naturaleza);
        Partida.Orden("bulldoze " + arbol.i + " " + arbol.j);
        Assert.Equal(Motor.TipoEscaque.nada, m.mapa[arbol.i, arbol.j].tipoEsc);
        Partida.SinErrores();
    }

    [Fact] // a sun-facing building turns to the sun and takes the tiles of that turn: the 1 x 3 airstrip by a road lies 3 x 1
    public void LoQueMiraAlSolOcupaLosEscaquesDeEsaVuelta()
    {
        // The rule change runs inside Empezar before the game starts, so the airstrip faces the
        // sun from the first build.
        Motor m = Nuevo(() => Partida.Reglas(0, r => r["construs"].AsArray().First(c => (string)c["codeName"] == "aerodromoPista")["facesSun"] = true),
            "call MainMenu CambiarNombreCiudad rockgame");
        for (int i = 10; i <= 14; i++) Assert.Equal("", Hacer("camino", i, 20));
        for (int i = 10; i <= 14; i++) for (int j = 21; j <= 23; j++) Partida.Orden("bulldoze " + i + " " + j);
        Assert.Equal("", Partida.Orden("build aerodromoPista 11 21"));
        Motor.EmplazamientoClass pista = m.mapa[11, 21].emplazamiento;
        // A turn of 90 degrees makes the 1 x 3 strip take 3 tiles along i and 1 along j.
        Assert.Equal((90f, 3, 1), (pista.rotacion, pista.patioX, pista.patioZ));
        // With the strip at (11, 21), the tiles at i = 11 to 13 become yard and (11, 22) stays
        // empty.
        Assert.Equal(Motor.TipoEscaque.patio, m.mapa[13, 21].tipoEsc);
        Assert.Equal(Motor.TipoEscaque.nada, m.mapa[11, 22].tipoEsc);
        Partida.SinErrores();
    }

    [Fact] // a building that counts itself counts a many-tile neighbour once, as the others do: the 2 x 2 workshop's pollution 5
    public void LoQueSeCuentaASiMismoCuentaUnaVezCadaVecino()
    {
        // Only villa gets countsItself, so the check below goes through that path.
        Nuevo(() => Partida.Reglas(0, r => r["construs"].AsArray().First(c => (string)c["codeName"] == "villa")["countsItself"] = true),
            "call MainMenu CambiarNombreCiudad rockgame");
        for (int i = 10; i <= 14; i++) Assert.Equal("", Hacer("camino", i, 20));
        for (int i = 10; i <= 14; i++) for (int j = 21; j <= 22; j++) Partida.Orden("bulldoze " + i + " " + j);
        Assert.Equal("", Partida.Orden("build taller 10 21", "build minimercado 12 21"));
        // The workshop covers several tiles within 3 tiles of (13, 21), yet its pollution of 5 is
        // counted once, which is still over the limit of 4.
        Assert.Equal("cannot build villa: restrictions. You have 5 pollution within 3 tiles, you need 4 or less\n", Partida.Orden("build villa 13 21"));
        Partida.SinErrores();
    }

    [Theory]
    [InlineData("", "", "cannot build taller: locked")]
    [InlineData("", "build camino 20 20", "cannot build protoCabanha: no room")]
    [InlineData("call MainMenu MudarRecursosInciales 0", "", "cannot build protoCabanha: resources. You need 2 more money")]
    [InlineData("", "", "cannot build aserradero: restrictions. You have 0 / 2 wood within 3 tiles")]
    public void ConstruirSeNiegaDondeFallaUnaRegla(string menu, string antes, string respuesta)
    {
        Motor m = Nuevo(menu);
        // A 7 x 7 area around (20, 20) is cleared, so only the rule under test can refuse the
        // build.
        for (int i = 17; i <= 23; i++) for (int j = 17; j <= 23; j++) Partida.Orden("bulldoze " + i + " " + j);
        Partida.Orden(antes);
        // The building code is the third word of the expected answer with its colon removed, for
        // example "cannot build taller: locked" gives taller.
        string codigo = respuesta.Split(' ')[2].TrimEnd(':');
        Assert.Equal(respuesta + "\n", Partida.Orden("build " + codigo + " 20 20"));
        // The refused building must not appear on the tile.
        Assert.NotEqual(codigo, m.mapa[20, 20].constru?.noCod);
        Partida.SinErrores();
    }

    [Fact]
    public void AutosYPeatonesAndanPorLosCaminosYSeVan()
    {
        Motor m = Nuevo();
        for (int i = 5; i <= 30; i++) Assert.Equal("", Hacer("camino", i, 20));
        // Updating one road tile, up to 2000 times, runs until there is at least one car and one
        // pedestrian.
        for (int k = 0; k < 2000 && (Vehiculos().Count == 0 || Partida.Uno<peaton>() == null); k++) m.ActualizaConstruccion(0, 18, 20);
        Vehiculo auto = Vehiculos().First();
        peaton peaton = Partida.Uno<peaton>();
        Assert.Equal("auto", auto.tipo);
        Vector3 desde = auto.transform.position, desdeP = peaton.transform.position;
        Partida.Orden("frames 20");
        Assert.NotEqual(desde, auto.transform.position);
        Assert.InRange(auto.transform.position.z, 78, 82); // along the road at z = 20 x 4
        Partida.Orden("frames 200");
        Assert.True(peaton != null && Vector3.Distance(desdeP, peaton.transform.position) > 5); // past its first tile (4 units)
        Partida.Orden("frames 1050");
        // Unity's equality makes a destroyed component compare equal to null, so both must have
        // left by now.
        Assert.True(auto == null && peaton == null);
        Partida.SinErrores();
    }

    [Theory]
    [InlineData("muelle", "bote")]
    [InlineData("aerodromoPista", "avion")]
    public void BotesYAvionesSalenDeSuConstruccionYSeVan(string codigo, string tipo)
    {
        Motor m = Nuevo("call MainMenu MudarMar 1", "call MainMenu CambiarNombreCiudad rockgame");
        // land with the sea two tiles west (and no water north or south) for the dock; a road south of it
        var sitio = Enumerable.Range(2, m.L - 4).SelectMany(i => Enumerable.Range(2, m.L - 4).Select(j => (i, j)))
            .First(e => m.mapa[e.i, e.j].tipoEsc == Motor.TipoEscaque.nada && !m.mapa[e.i, e.j - 1].aguaBase && !m.mapa[e.i, e.j + 1].aguaBase
                && (tipo == "avion" || m.mapa[e.i - 2, e.j].aguaSalada && m.mapa[e.i - 1, e.j].aguaSalada)
                && Programa.Orden("build camino " + e.i + " " + (e.j - 1)) == "" && Programa.Orden("build " + codigo + " " + e.i + " " + e.j) == "");
        // The building's own tile is updated, up to 200 times, until it releases a vehicle.
        for (int k = 0; k < 200 && Vehiculos().Count == 0; k++) m.ActualizaConstruccion(0, sitio.i, sitio.j);
        // Single requires exactly one vehicle.
        Vehiculo v = Vehiculos().Single();
        Assert.Equal(tipo, v.tipo);
        Vector3 desde = v.transform.position;
        Partida.Orden("frames 100");
        Assert.True(Vector3.Distance(desde, v.transform.position) > 2);
        // A boat must stand on a water tile, and a plane must be higher than where it started.
        Assert.True(tipo == "bote" ? m.mapa[v.posi, v.posj].aguaBase : v.transform.position.y > desde.y);
        Partida.Orden("frames 1200");
        // After 1200 more frames the vehicle is destroyed.
        Assert.True(v == null);
        Partida.SinErrores();
    }
}
