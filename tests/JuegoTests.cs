using System.Linq;
using UnityEngine;
using Xunit;

public class JuegoTests
{
    [Fact] // J16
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

    [Theory] // J17, for each map type: tiles of its biomes only, each with its object, and the month ticking
    [InlineData(0, "1-9")]
    [InlineData(1, "1 20-23")]
    [InlineData(2, "1-8")]
    [InlineData(3, "3 31-33")]
    [InlineData(4, "40-47")]
    [InlineData(5, "5-7 51-57")]
    [InlineData(6, "3 8 9 61")]
    public void ElMundoNuevoTieneLosBiomasDeSuTipo(int bioma, string biomas)
    {
        Partida.Empezar(() => Steamworks.SteamApps.ComprarDlcDePrueba(new Steamworks.AppId_t(2215480U)));
        for (int b = 0; b < 4; b++) PlayerPrefs.SetInt("Victoria_" + b + "_" + Partida.Menu(true).PathsBioma(b)[0].nombreCodigo, 1);
        Partida.Orden("call MainMenu MudarTaille 40");
        Motor motor = Partida.NuevoJuego(bioma);
        var permitidos = biomas.Split(' ').Select(r => r.Split('-').Select(int.Parse).ToArray()).SelectMany(r => Enumerable.Range(r[0], r[^1] - r[0] + 1)).ToList();
        var escaques = motor.mapa.Cast<Motor.EscaqueClass>().ToList();
        Assert.All(escaques, e => Assert.Contains(e.bioma, permitidos));
        Assert.All(escaques, e => Assert.NotNull(e.Objeto));
        Assert.True(motor.ControlSc.contador > 0);
        Partida.SinErrores();
    }

    [Fact] // J17: the ruins map gets its ruins and its nuclear plant, never set over a ruin (seed 46 once did)
    public void ElMapaDeRuinasTieneSuCentralEnteraYSusRuinas()
    {
        Partida.Empezar();
        PlayerPrefs.SetInt("Victoria_3_" + Partida.Menu(true).PathsBioma(3)[0].nombreCodigo, 1);
        Partida.Orden("call MainMenu MudarTaille 40");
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
