// J25 trains and stations (DLC 2), J28 bombing on map 6 (DLC 1).
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class DlcTests
{
    const uint DLC_1 = 2215480, DLC_2 = 2696580;

    /// <summary>Builds as the build tool does, through J22's chain of Motor's public calls.</summary>
    static void Poner(Motor m, string cod, int i, int j)
    {
        int cid = m.cidString2int(cod);
        Motor.ConstruClass c = m.ConstruccionesTodas[cid];
        int[] e = c.esCamino ? m.CualCamino(i, j, cod, true) : null;
        Motor.EmplazamientoClass f = c.esCamino ? new Motor.EmplazamientoClass(e[0], e[1], 1, 1, 0, 0, 1, 1) : m.cid2figuraX(cod, i, j, false, true);
        Assert.True(!m.Bloqueado(c.desbloquea, cid) && m.TieneEspacio(cid, i, j, f, false) && m.BiomaPermite(cid, i, j)
            && m.TieneRecursosAcumulables(cid) && m.SatisfaceRestricciones(cid, i, j, f, false, paraConstruir: true), cod + " at " + i + "," + j);
        m.Construir(cid, i, j, f, true);
        if (c.esCamino) m.ActualizaCaminosAdjyacentes(i, j);
    }

    static void Fila(Motor m, string cod, int i, int desde, int hasta)
    {
        for (int j = desde; j <= hasta; j++) Poner(m, cod, i, j);
    }

    /// <summary>The first empty dry block of this size.</summary>
    static (int, int) Libre(Motor m, int alto, int ancho)
    {
        for (int i = 1; i + alto < m.L; i++)
            for (int j = 1; j + ancho < m.L; j++)
                if (Enumerable.Range(0, alto * ancho).Select(k => m.mapa[i + k / ancho, j + k % ancho]).All(x => x.tipoEsc == Motor.TipoEscaque.nada && !x.aguaBase))
                    return (i, j);
        throw new InvalidOperationException("no room");
    }

    /// <summary>A new game with all unlocked and free building (starting resources above 3), the DLC owned from the start.</summary>
    static Motor Juego(uint dlc, int bioma, params string[] menu)
    {
        Partida.Empezar(() => SteamApps.ComprarDlcDePrueba(new AppId_t(dlc)));
        Partida.Orden("call MainMenu MudarRecursosInciales 4");
        Partida.Orden(menu);
        return Partida.NuevoJuego(bioma);
    }

    static List<GameObject> Trenes() => Bucle.Vivos().Where(g => g.tag == "tren").ToList();

    static void Hasta(Func<bool> listo, int cuadros)
    {
        for (int k = 0; k < cuadros && !listo(); k += 10) Bucle.Cuadros(10);
        Assert.True(listo());
    }

    [Fact] // J25
    public void LasEstacionesUnidasPorRielDanBonusYSacanTrenes()
    {
        Motor m = Juego(DLC_2, 0, "call MainMenu MudarTren true");
        var (i, j) = Libre(m, 4, 13);
        Fila(m, "protoCabanha", i, j, j + 12);
        Fila(m, "camino", i + 1, j, j + 12);
        Poner(m, "estacion", i + 2, j);
        Poner(m, "estacion", i + 2, j + 12);
        Fila(m, "protoCabanha", i + 2, j + 1, j + 11);
        Fila(m, "riel", i + 3, j, j + 12);
        Motor.EstacionClase a = m.SeleccionarEstacion(i + 2, j), b = m.SeleccionarEstacion(i + 2, j + 12);
        Hasta(() => a.produce != null && a.produce.Values.Any(v => v > 0), 2400);
        Assert.Contains(b, a.conectadaCon);
        Assert.Contains(a, b.conectadaCon);

        // Each call takes the station's last bonus out of the rates before adding the new one.
        m.AlimentaEstacion(i + 2, j);
        var tasa = new Dictionary<Motor.RecursosAcumulablesClass, float>(m.misRecursosAcumulablesTasaX);
        for (int k = 0; k < 300 && !a.tieneTren; k++) m.AlimentaEstacion(i + 2, j);
        Assert.Equal(tasa, m.misRecursosAcumulablesTasaX);

        Assert.Equal(1, m.trenesActivos);
        Assert.NotEmpty(Trenes());
        Hasta(() => m.trenesActivos == 0, 1000);
        Assert.Empty(Trenes());
        Assert.False(a.tieneTren);
        Partida.SinErrores();
    }
}
