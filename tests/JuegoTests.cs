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
}
