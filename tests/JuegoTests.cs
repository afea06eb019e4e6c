using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class JuegoTests
{
    [Fact]
    public void LaEscenaDelJuegoCargaLasReglasYPoneElHud()
    {
        Partida.Empezar();
        Motor motor = Partida.NuevoJuego(0);
        Assert.Contains(motor.ConstruccionesTodas, c => c.noCod == "camino");
        Assert.NotEmpty(motor.InicSc.politicas);
        Assert.NotEmpty(motor.InicSc.tutorial);
        string pantalla = Partida.Orden("screen");
        Assert.Contains("contamigos: Year 1", pantalla);
        Assert.Contains("textoTutorial:", pantalla);
        Partida.SinErrores();
    }

    [Theory] // for each map type: tiles of its biomes only, each with its object, the menu's sea and river, and the month ticking
    [InlineData(0, "1-9", 1, 0)]
    [InlineData(1, "1 20-23", 0, 2)]
    [InlineData(2, "1-8", 4, 0)] // the archipelago: the only sea and river its menu leaves
    [InlineData(3, "3 31-33", 0, 1)]
    [InlineData(4, "40-47", 1, 2)]
    [InlineData(5, "5-7 51-57", 0, 3)]
    [InlineData(5, "5-7 51-57", 1, 0)] // the sea's shore: snow bands 52-55 give way to 51 beside it
    [InlineData(6, "3 8 9 61", 1, 0)]
    public void ElMundoNuevoTieneLosBiomasYElAguaDeSuTipo(int bioma, string biomas, int mar, int rio)
    {
        Partida.Empezar(() => Steamworks.SteamApps.ComprarDlcDePrueba(new Steamworks.AppId_t(2215480U)));
        // Marks a victory on the first path of map types 0 to 3, which the gated map types need
        // before they can be played.
        for (int b = 0; b < 4; b++) PlayerPrefs.SetInt("Victoria_" + b + "_" + Partida.Menu(true).PathsBioma(b)[0].nombreCodigo, 1);
        Partida.Orden("call MainMenu MudarTaille 40");
        Motor motor = Partida.NuevoJuego(bioma, "call MainMenu MudarMar " + mar, "call MainMenu MudarRio " + rio);
        // Each space-separated part is a range: "1-9" gives 1 to 9, and "1 20-23" gives 1, 20, 21,
        // 22, 23. A single number has r[^1] equal to r[0], so it yields itself.
        var permitidos = biomas.Split(' ').Select(r => r.Split('-').Select(int.Parse).ToArray()).SelectMany(r => Enumerable.Range(r[0], r[^1] - r[0] + 1)).ToList();
        var escaques = motor.mapa.Cast<Motor.EscaqueClass>().ToList();
        Assert.All(escaques, e => Assert.Contains(e.bioma, permitidos));
        Assert.All(escaques, e => Assert.NotNull(e.Objeto));
        // water tiles in each row i: the coast (sea 1) fills the first rows, and without a river leaves the inland dry;
        // a river without sea crosses every row and fills none
        var agua = Enumerable.Range(0, motor.L).Select(i => Enumerable.Range(0, motor.L).Count(j => motor.mapa[i, j].aguaBase)).ToList();
        // With the size set to 40, L is 40. The whole first row is water, and L / 4 makes the dry
        // check start at row 10.
        if (mar == 1) Assert.Equal(motor.L, agua[0]);
        if (mar == 1 && rio == 0) Assert.All(agua.Skip(motor.L / 4), n => Assert.Equal(0, n));
        if (mar == 0) Assert.All(agua, n => Assert.InRange(n, 1, motor.L - 1));
        if (rio == 2) Assert.All(agua, n => Assert.True(n >= 6)); // the big river: 6 tiles wide at least
        // costa reads i-1, j-1 and j+1, so the loop below keeps i and j within 1 to L-2.
        bool costa(int i, int j) => !motor.mapa[i, j].aguaBase && (motor.mapa[i - 1, j].aguaSalada || motor.mapa[i, j - 1].aguaSalada || motor.mapa[i, j + 1].aguaSalada);
        for (int i = 1; mar == 1 && bioma == 5 && i < motor.L - 1; i++)
            for (int j = 1; j < motor.L - 1; j++)
                if (costa(i, j)) Assert.DoesNotContain(motor.mapa[i, j].bioma, new[] { 52, 53, 54, 55 });
        // contador above zero shows the month ticked during the two frames NuevoJuego runs.
        Assert.True(motor.ControlSc.contador > 0);
        Partida.SinErrores();
    }

    [Fact] // natural resources listed after one that forms no groups (a ground) are still placed
    public void LosRecursosTrasUnSueloTambienSePonen()
    {
        // Moves the first natural resource, the tree, to the end of the list so that it comes
        // after the ground.
        Partida.Empezar(() => Partida.Reglas(0, r => { var n = r["naturalResources"].AsArray(); JsonNode arbol = n[0]; n.RemoveAt(0); n.Add(arbol); }));
        Partida.Orden("call MainMenu MudarTaille 40");
        Motor motor = Partida.NuevoJuego(0);
        Assert.Contains(motor.mapa.Cast<Motor.EscaqueClass>(), e => e.recurso?.nombreCodigo == "arbol");
        Partida.SinErrores();
    }

    [Fact] // the ruins map gets its ruins and its nuclear plant, never set over a ruin (seed 46 once did)
    public void ElMapaDeRuinasTieneSuCentralEnteraYSusRuinas()
    {
        Partida.Empezar();
        PlayerPrefs.SetInt("Victoria_3_" + Partida.Menu(true).PathsBioma(3)[0].nombreCodigo, 1);
        Partida.Orden("call MainMenu MudarTaille 40");
        // Seeded after Empezar's own seed of 7 and before the map is built, so this seed decides
        // the layout.
        Random.InitState(46);
        Motor motor = Partida.NuevoJuego(4);
        Bucle.Cuadros(3);
        var escaques = motor.mapa.Cast<Motor.EscaqueClass>().ToList();
        Assert.Contains(escaques, e => e.constru?.noCod == "nuclearAbandonada");
        Assert.Contains(escaques, e => e.recurso?.nombreCodigo == "radioactividad");
        Assert.Contains(escaques, e => e.constru?.noCod == "caminoAbandonado");
        Partida.SinErrores();
    }
}
