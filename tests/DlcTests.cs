// trains and stations (DLC 2), bombing on map 6 (DLC 1).
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class DlcTests
{
    /// <summary>
    /// Steam app ids of the two DLCs, passed to SteamApps.ComprarDlcDePrueba to mark them as
    /// bought.
    /// </summary>
    const uint DLC_1 = 2215480, DLC_2 = 2696580;

    /// <summary>Builds as the build tool does, through Motor's public calls: its checks, then Construir.</summary>
    static void Poner(Motor m, string cod, int i, int j)
    {
        int cid = m.cidString2int(cod);
        Motor.ConstruClass c = m.ConstruccionesTodas[cid];
        // A road takes its piece from CualCamino, based on its neighbours, and e[0] and e[1]
        // become a 1 by 1 placement; any other building takes its shape from cid2figuraX.
        int[] e = c.esCamino ? m.CualCamino(i, j, cod, true) : null;
        Motor.EmplazamientoClass f = c.esCamino ? new Motor.EmplazamientoClass(e[0], e[1], 1, 1, 0, 0, 1, 1) : m.cid2figuraX(cod, i, j, false, true);
        // All five checks must pass before Construir, and the message names the code and the tile
        // of a build that fails.
        Assert.True(!m.Bloqueado(c.desbloquea, cid) && m.TieneEspacio(cid, i, j, f, false) && m.BiomaPermite(cid, i, j)
            && m.TieneRecursosAcumulables(cid) && m.SatisfaceRestricciones(cid, i, j, f, false, paraConstruir: true), cod + " at " + i + "," + j);
        m.Construir(cid, i, j, f, true);
        // After a road is placed, the roads beside it are updated so their shapes join the new
        // piece.
        if (c.esCamino) m.ActualizaCaminosAdjyacentes(i, j);
    }

    static void Fila(Motor m, string cod, int i, int desde, int hasta)
    {
        for (int j = desde; j <= hasta; j++) Poner(m, cod, i, j);
    }

    /// <summary>The first empty dry block of this size.</summary>
    static (int, int) Libre(Motor m, int alto, int ancho)
    {
        // Top-left corners start at 1 and stay where the block still fits inside L. Inside the
        // block, k / ancho is the row and k % ancho the column, so in a 4 by 13 block k = 14 is
        // row 1, column 1.
        for (int i = 1; i + alto < m.L; i++)
            for (int j = 1; j + ancho < m.L; j++)
                if (Enumerable.Range(0, alto * ancho).Select(k => m.mapa[i + k / ancho, j + k % ancho]).All(x => x.tipoEsc == Motor.TipoEscaque.nada && !x.aguaBase))
                    return (i, j);
        throw new InvalidOperationException("no room");
    }

    /// <summary>A new game with all unlocked and free building (starting resources above 3), the DLC owned from the start.</summary>
    static Motor Juego(uint dlc, int bioma, params string[] menu)
    {
        // The DLC purchase runs in Empezar's hook before the menu loads; the starting resources
        // and the extra menu orders are set before the game starts in the given biome.
        Partida.Empezar(() => SteamApps.ComprarDlcDePrueba(new AppId_t(dlc)));
        Partida.Orden("call MainMenu MudarRecursosInciales 4");
        Partida.Orden(menu);
        return Partida.NuevoJuego(bioma);
    }

    static List<GameObject> Trenes() => Bucle.Vivos().Where(g => g.tag == "tren").ToList();

    static void Hasta(Func<bool> listo, int cuadros)
    {
        // Checks every 10 frames for up to cuadros frames, then asserts once more, so running out
        // of time fails the test.
        for (int k = 0; k < cuadros && !listo(); k += 10) Bucle.Cuadros(10);
        Assert.True(listo());
    }

    [Fact]
    public void LasEstacionesUnidasPorRielDanBonusYSacanTrenes()
    {
        // The trains box is ticked in the menu for this game.
        Motor m = Juego(DLC_2, 0, "call MainMenu MudarTren true");
        var (i, j) = Libre(m, 4, 13);
        // From row i downward the layout is: houses, a road, stations at j and j+12 with houses
        // between them, then a rail joining both.
        Fila(m, "protoCabanha", i, j, j + 12);
        Fila(m, "camino", i + 1, j, j + 12);
        Poner(m, "estacion", i + 2, j);
        Poner(m, "estacion", i + 2, j + 12);
        Fila(m, "protoCabanha", i + 2, j + 1, j + 11);
        Fila(m, "riel", i + 3, j, j + 12);
        Motor.EstacionClase a = m.SeleccionarEstacion(i + 2, j), b = m.SeleccionarEstacion(i + 2, j + 12);
        // Waits up to 2400 frames for station a to produce something, and then expects the two
        // stations to list each other.
        Hasta(() => a.produce != null && a.produce.Values.Any(v => v > 0), 2400);
        Assert.Contains(b, a.conectadaCon);
        Assert.Contains(a, b.conectadaCon);

        // Each call takes the station's last bonus out of the rates before adding the new one.
        m.AlimentaEstacion(i + 2, j);
        var tasa = new Dictionary<Motor.RecursosAcumulablesClass, float>(m.misRecursosAcumulablesTasaX);
        // Calls are repeated until a train leaves, at most 300 times.
        for (int k = 0; k < 300 && !a.tieneTren; k++) m.AlimentaEstacion(i + 2, j);
        Assert.Equal(tasa, m.misRecursosAcumulablesTasaX);

        // Exactly one train runs; within 1000 frames it must finish, disappear and free the
        // station.
        Assert.Equal(1, m.trenesActivos);
        Assert.NotEmpty(Trenes());
        Hasta(() => m.trenesActivos == 0, 1000);
        Assert.Empty(Trenes());
        Assert.False(a.tieneTren);
        Partida.SinErrores();
    }

    [Theory] // Tren: right-hand lane, turns, stops beside another station or at the end of the rail
    [InlineData(true, 4)]
    [InlineData(false, 5)]
    public void ElTrenVaPorLaDerechaYParaJuntoAOtraEstacionOAlFinDelRiel(bool otraEstacion, int filaFinal)
    {
        Motor m = Juego(DLC_2, 0);
        // A road runs along row i, with a station at (i+1,j). Rail runs east along row i+2 to j+6,
        // then south down column j+6 to row i+5. The optional second station at (i+4,j+7) has a
        // road at (i+4,j+8) and stands beside rail tile (i+4,j+6).
        var (i, j) = Libre(m, 6, 9);
        Fila(m, "camino", i, j, j + 2);
        Poner(m, "estacion", i + 1, j);
        Fila(m, "riel", i + 2, j, j + 6);
        for (int k = 3; k <= 5; k++) Poner(m, "riel", i + k, j + 6);
        if (otraEstacion) { Poner(m, "camino", i + 4, j + 8); Poner(m, "estacion", i + 4, j + 7); }
        List<GameObject> antes = Trenes();
        Assert.True(m.PonerTren(m.cidString2int("tren"), i + 1, j));
        // The engine is the only new Tren with esMaquina set, and it must pull cars.
        Tren maquina = Trenes().Except(antes).Select(g => g.GetComponent<Tren>()).Single(t => t.esMaquina);
        Assert.NotEmpty(maquina.misCarros);
        for (int k = 0; k < 1000 && m.trenesActivos > 0; k++)
        {
            // On every frame the target must lie 0.98 off the rail's centre: +0.98 in x on row
            // i+2, or -0.98 in z on column j+6.
            Assert.True(Mathf.Abs(maquina.target.x - (m.itox(i + 2) + 0.98f)) < 0.01f || Mathf.Abs(maquina.target.z - (m.itox(j + 6) - 0.98f)) < 0.01f, "off the right-hand lane");
            Bucle.Cuadro();
        }
        // filaFinal 4 is the stop beside the second station, and 5 is the end of the rail.
        Assert.Equal((i + filaFinal, j + 6), (maquina.posi, maquina.posj));
        Assert.Equal(0, m.trenesActivos);
        Assert.Empty(Trenes());
        Assert.False(m.SeleccionarEstacion(i + 1, j).tieneTren);
        Partida.SinErrores();
    }

    [Theory] // PonerCarro: a train leaves a station whose rail runs from it only west (j - 1) or only north (i - 1)
    [InlineData(false)]
    [InlineData(true)]
    public void UnCarroSaleDeLaEstacionPorElRielQueVaHaciaAtras(bool traspuesto)
    {
        Motor m = Juego(DLC_2, 0);
        var (i, j) = traspuesto ? Libre(m, 9, 3) : Libre(m, 3, 9);
        // En places a piece at (a,b) within the block; with traspuesto set, a and b swap axes, so
        // the same layout is tried both ways.
        void En(string cod, int a, int b) => Poner(m, cod, traspuesto ? i + b : i + a, traspuesto ? j + a : j + b);
        for (int b = 6; b <= 8; b++) En("camino", 0, b);
        En("estacion", 1, 7);
        for (int b = 0; b <= 6; b++) En("riel", 2, b);
        List<GameObject> antes = Trenes();
        // The station is at (i+1,j+7), or at (i+7,j+1) when transposed, and its rail ends next to
        // it at j+6, or at i+6 when transposed.
        Assert.True(m.PonerCarro(m.cidString2int("tren"), traspuesto ? i + 7 : i + 1, traspuesto ? j + 1 : j + 7));
        Assert.NotEmpty(Trenes().Except(antes));
        Partida.SinErrores();
    }

    [Theory] // the DLC 2 check: stations and rails stay locked, even with all else unlocked
    [InlineData(false)]
    [InlineData(true)]
    public void SinElDlc2NoHayTrenes(bool compra)
    {
        Partida.Empezar(() => { if (compra) SteamApps.ComprarDlcDePrueba(new AppId_t(DLC_2)); });
        // The play button shows only with the DLC, and the DLC button only without it.
        Partida.Orden("call MainMenu MudarRecursosInciales 4", "call MainMenu MudarTutorialTren true"); // it ticks the trains box
        Assert.Equal(compra, Partida.Menu(true).pley.gameObject.activeSelf);
        Assert.Equal(!compra, Partida.Menu(true).botonDLC2.activeSelf);
        // Unticking trains clears conTutorialTrenes on DatosEternos.
        Partida.Orden("call MainMenu MudarTren false");
        Assert.False(DatosEternos.Instance.conTutorialTrenes);
        Motor m = Partida.NuevoJuego(0);
        foreach (string cod in new[] { "estacion", "riel" })
            Assert.Equal(!compra, m.Bloqueado(m.cidString2Constru(cod).desbloquea, m.cidString2int(cod)));
    }

    [Theory] // the DLC 1 check: map 6 can't be played without it
    [InlineData(false)]
    [InlineData(true)]
    public void SinElDlc1NoSeJuegaElMapa6(bool compra)
    {
        Partida.Empezar(() => { if (compra) SteamApps.ComprarDlcDePrueba(new AppId_t(DLC_1)); });
        // Biome 6 is chosen and validated, and trains are ticked and then unticked again.
        Partida.Orden("call MainMenu MudarBioma 6", "call MainMenu ValidarBiomas 6", "call MainMenu MudarTren true", "call MainMenu MudarTren false");
        Assert.Equal(!compra, Partida.Menu(true).botonDLC.activeSelf);
        // Programa.Orden returns what PlayGame prints, and that includes "not available" without
        // the DLC; two frames later the scene index is 1 only if the game started.
        Assert.Equal(!compra, Programa.Orden("call MainMenu PlayGame").Contains("not available"));
        Bucle.Cuadros(2);
        Assert.Equal(compra ? 1 : 0, Bucle.Escena);
    }

    static List<GameObject> Bombas() => Bucle.Vivos().Where(g => g.name.StartsWith("bomba")).ToList();

    [Fact]
    public void EnElMapa6CaenBombasQueAbandonanEdificiosYRehacenCaminos()
    {
        // The bomb frequency is set in the menu before the biome 6 game starts.
        Motor m = Juego(DLC_1, 6, "call MainMenu MudarBombaFrecuencia 36");
        Assert.True(m.bombing);
        Assert.True(m.ControlSc.menuBombas.activeSelf);
        Assert.Contains("timerBomba:", Partida.Orden("screen"));
        // The block has three rows of eight: houses, a road, then fields.
        var (i, j) = Libre(m, 3, 8);
        Fila(m, "protoCabanha", i, j, j + 7);
        Fila(m, "camino", i + 1, j, j + 7);
        Fila(m, "protoCampo", i + 2, j, j + 7);
        // The road objects are kept, so a rebuilt road can be told apart by reference.
        GameObject[] caminos = Enumerable.Range(j, 8).Select(l => m.mapa[i + 1, l].Objeto).ToArray();
        Hasta(() => Bombas().Count > 0, 1200);
        int x = m.xtoi(Bombas()[0].transform.position.x), z = m.xtoi(Bombas()[0].transform.position.z);
        // The news line links to the bomb's tile as x_z.
        Assert.Contains("bomb fell. <b><u><LINK=" + x + "_" + z + ">", Partida.Orden("screen"));
        int abandonados = 0;
        // Covers the tiles from x-2 to x+1 and from z-2 to z+1, clipped to the block. Road tiles
        // stay roads but get new objects, and every other tile there is abandoned.
        for (int a = Math.Max(x - 2, i); a < Math.Min(x + 2, i + 3); a++)
            for (int b = Math.Max(z - 2, j); b < Math.Min(z + 2, j + 8); b++)
                if (a == i + 1)
                {
                    Assert.Equal(Motor.TipoEscaque.camino, m.mapa[a, b].tipoEsc);
                    Assert.NotSame(caminos[b - j], m.mapa[a, b].Objeto);
                }
                else
                {
                    Assert.True(m.EstaAbandonado(a, b));
                    abandonados++;
                }
        Assert.True(abandonados > 0);
        Partida.SinErrores();
    }

    [Theory] // DropBomb(true): a bomb near the pointed tile, stopped by a defence in range as strong as the bomb
    [InlineData("defensaAerea", 0, "A strength 1 bomb was stopped")]
    [InlineData("antiaereo", 600, "A strength 4 bomb fell")]
    public void LaDefensaAtajaLasBombasQueNoLaSuperan(string defensa, int mes, string aviso)
    {
        Motor m = Juego(DLC_1, 6);
        // A road goes at (i,j) and the defence goes at (i+1,j).
        var (i, j) = Libre(m, 2, 1);
        Poner(m, "camino", i, j);
        Poner(m, defensa, i + 1, j);
        // contador and the pointed tile xInforma, yInforma are set before DropBomb true aims near
        // that tile; the messages show contador 0 giving strength 1 and 600 giving strength 4.
        m.ControlSc.contador = mes;
        m.ControlSc.xInforma = i + 1;
        m.ControlSc.yInforma = j;
        Partida.Orden("call Motor DropBomb true");
        // The top text uses one colour when the bomb falls and another when it is stopped, and a
        // bomb object exists only when it falls.
        Assert.Contains("textoArriba: <color=#" + (aviso.EndsWith("fell") ? "CA3030>" : "30CA30>") + aviso, Partida.Orden("screen"));
        Assert.Equal(aviso.EndsWith("fell"), Bombas().Count > 0);
        Partida.SinErrores();
    }
}
