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

    [Theory] // J17
    [InlineData(0, 1, 9)]
    [InlineData(2, 1, 8)]
    public void ElMundoNuevoTieneLosBiomasDeSuTipo(int bioma, int desde, int hasta)
    {
        Partida.Empezar();
        PlayerPrefs.SetInt("Victoria_0_" + Partida.Menu(true).PathsBioma(0)[0].nombreCodigo, 1);
        Motor motor = Partida.NuevoJuego(bioma);
        var escaques = motor.mapa.Cast<Motor.EscaqueClass>().ToList();
        Assert.All(escaques, e => Assert.InRange(e.bioma, desde, hasta));
        Assert.All(escaques, e => Assert.NotNull(e.Objeto));
        Assert.Contains(escaques, e => e.aguaBase);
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
