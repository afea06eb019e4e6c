/*
 * Drives the map editor through command strings and reads the tile grid of the scene's single
 * Motor. Editar opens a 40-tile editor on a biome and returns that Motor. ConstruyeRecurso then
 * paints a resource at a tile with a brush size. One test saves, reloads and plays the painted
 * map.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests
{
    static int Recurso(Motor m, string codigo) => m.RecursosTodos.First(r => r.nombreCodigo == codigo).rid;

    static Motor Editar(int bioma)
    {
        // Size and biome must be chosen before EditPlayGame, and the two frames let the scene
        // switch to scene 1.
        Partida.Orden("call MainMenu MudarTaille 40", "call MainMenu MudarBioma " + bioma, "call MainMenu EditPlayGame", "frames 2");
        Assert.Equal(1, Bucle.Escena);
        return Partida.Uno<Motor>();
    }

    /// <summary>
    /// Map rows and game rows differ only by the name of their parent list.
    /// </summary>
    static GameObject[] Filas(string lista) =>
        Bucle.Vivos().Where(g => g.GetComponent<cadaJuegoScripto>() != null && g.transform.parent?.name == lista).ToArray();

    [Fact]
    public void UnMapaPintadoEnElEditorSeGuardaYSeJuega()
    {
        Partida.Empezar();
        Motor m = Editar(0);
        Partida.Orden("call Motor ConstruyeRecurso 10 10 " + Recurso(m, "aguaSalada") + " 2",
            "call Motor ConstruyeRecurso 20 20 " + Recurso(m, "pasto5") + " 0", "frames 250");
        Assert.Equal(0, m.ControlSc.contador);
        Assert.Contains("contamigos: Year 1,  January", Partida.Orden("screen"));
        Assert.False(m.ControlSc.fondoRecursos.activeSelf);
        Partida.Orden("call Motor SavePlayer false");

        Bucle.CargarEscena(0);
        Partida.Orden("frames 1");
        GameObject mapa = Assert.Single(Filas("dondeAparecenLosMapas"));
        // WillEditMaps false makes the map row start a game rather than the editor, as editaMapas
        // being false confirms.
        Partida.Orden("call MainMenu WillEditMaps false", "call cadaJuegoScripto@" + mapa.name + " CargarEstaPartida", "frames 2");
        m = Partida.Uno<Motor>();
        Assert.False(m.editaMapas);
        // (11, 11) and (9, 9) lie one step diagonally from the centre, so the size-2 brush reached
        // them and was saved.
        Assert.True(m.mapa[11, 11].aguaSalada && m.mapa[9, 9].aguaSalada);
        Assert.Equal(5, m.mapa[20, 20].bioma);
        Partida.Orden("frames 250", "call Motor SavePlayer false");
        Assert.True(m.ControlSc.contador > 0);

        Bucle.CargarEscena(0);
        Partida.Orden("frames 1");
        Assert.Equal(2, Filas("dondeAparecenLasPartidas").Length);
        Assert.Single(Filas("dondeAparecenLosMapas"));
        Partida.SinErrores();
    }

    [Fact]
    public void ElPincelPoneAguaRecursosYBiomas()
    {
        Partida.Empezar();
        Motor m = Editar(0);
        // Range(3, 34) gives 3..36, which keeps size-2 brushes on the map. Base water and biome 7
        // are left out so that each paint shows a change.
        var tierra = (from a in Enumerable.Range(3, 34) from b in Enumerable.Range(3, 34)
                      where !m.mapa[a, b].aguaBase && m.mapa[a, b].bioma != 7 select (i: a, j: b)).ToList();
        var (d, p, a7, r) = (tierra[0], tierra[1], tierra[tierra.Count / 2], tierra[tierra.Count - 1]);
        // Noted before painting, so the later check shows that size 2 stops one tile short of a7.i
        // + 2.
        string fuera = m.mapa[a7.i + 2, a7.j].recurso?.nombreCodigo;
        Partida.Orden($"call Motor ConstruyeRecurso {d.i} {d.j} {Recurso(m, "aguaDulce")} 0",
            $"call Motor ConstruyeRecurso {p.i} {p.j} {Recurso(m, "aguaPond")} 0",
            $"call Motor ConstruyeRecurso {r.i} {r.j} {Recurso(m, "arbol")} 0",
            $"call Motor ConstruyeRecurso {a7.i} {a7.j} {Recurso(m, "pasto7")} 2",
            $"call Motor ConstruyeRecurso 20 0 {Recurso(m, "aguaSalada")} 2", $"call Motor ConstruyeRecurso 39 39 {Recurso(m, "pasto7")} 2"); // brushes over the map's edge
        // Fresh water sets aguaBase without aguaSalada, while a pond makes the tile water type
        // without aguaBase.
        Assert.True(m.mapa[d.i, d.j].aguaBase && !m.mapa[d.i, d.j].aguaSalada);
        Assert.Equal(Motor.TipoEscaque.agua, m.mapa[p.i, p.j].tipoEsc);
        Assert.False(m.mapa[p.i, p.j].aguaBase);
        Assert.Equal(Motor.TipoEscaque.naturaleza, m.mapa[r.i, r.j].tipoEsc);
        Assert.Equal("arbol", m.mapa[r.i, r.j].recurso.nombreCodigo);
        Assert.All(new[] { (-1, -1), (0, 1), (1, 0) }, v => Assert.Equal(7, m.mapa[a7.i + v.Item1, a7.j + v.Item2].bioma));
        Assert.Equal(fuera, m.mapa[a7.i + 2, a7.j].recurso?.nombreCodigo);
        // Brushes that run off the edge still paint their in-map tiles, such as (19, 0) and (21,
        // 1).
        Assert.True(m.mapa[19, 0].aguaSalada && m.mapa[21, 1].aguaSalada);
        Assert.Equal(7, m.mapa[39, 39].bioma);
        Partida.SinErrores();
    }

    [Fact]
    public void LasMontanhasDelDlcSePintanComoConstrucciones()
    {
        Partida.Empezar();
        Partida.Orden("call MainMenu MudarBioma 5");
        Assert.Contains("not available", Programa.Orden("call MainMenu EditPlayGame"));

        Steamworks.SteamApps.ComprarDlcDePrueba(new Steamworks.AppId_t(2215480U));
        Motor m = Editar(5);
        Partida.Orden("call Motor ConstruyeRecurso 20 20 " + Recurso(m, "pasto52") + " 0");
        // pasto52 places a mountain2 building and sets the tile's biome to 52.
        Assert.Equal("mountain2", m.mapa[20, 20].constru.noCod);
        Assert.Equal(52, m.mapa[20, 20].bioma);
        Partida.SinErrores();
    }
}
