/*
 * Checks the main menu scene through the host's commands. Each test starts a fresh program with
 * Partida.Empezar, reads menu widgets found among the live objects and sends menu calls. It then
 * checks the saved choices, the play button and, for a started game, the map and HUD.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Finds a live object by its exact name and takes its dropdown; First throws if no object of
    /// that name is alive.
    /// </summary>
    static TMP_Dropdown Lista(string nombre) => Bucle.Vivos().First(g => g.name == nombre).GetComponent<TMP_Dropdown>();

    [Fact]
    public void ElMenuArrancaConLosMapasRegionesIdiomasYMods()
    {
        // The mod folder is made in antes, before the menu scene loads, so the menu lists it.
        Partida.Empezar(() => Directory.CreateDirectory(Path.Combine(Partida.Mods, "MiMod")));
        Assert.Equal(7, Lista("acaChantoLosBiomas").options.Count);
        Assert.Equal("Temperate", Lista("acaChantoLosBiomas").options[0].text);
        Assert.Equal(9, Lista("acaChantoLasRegiones").options.Count);
        Assert.Equal(11, Partida.Menu(false).nombresIdiomasLista.Count);
        Assert.Contains(Bucle.Vivos(), g => g.GetComponent<modScripto>()?.cual == "MiMod");
        Assert.Contains("dificultadObj: 100%", Partida.Orden("screen"));
        // The hover answer and the screen dump come back concatenated, so the tooltip line is
        // searched in both.
        Assert.Contains("estrellaTooltip_0: The camera moves like in classic city builders.", Partida.Orden("hover turk", "screen"));
        Partida.SinErrores();
    }

    [Fact]
    public void UnJuegoNuevoLlevaLoElegidoAlMapa()
    {
        Partida.Empezar();
        Partida.Orden("call MainMenu NuevoNombre", "call MainMenu CambiarNombreCiudad"); // an emptied name field
        Assert.Equal("Nameless", DatosEternos.Instance.nombreCiudad);
        Partida.Orden("call MainMenu NuevoNombre", "call MainMenu MudarTaille 40");
        // The generated name is read before the game starts and must reappear on the game's HUD.
        string nombre = Partida.Menu(true).nombreCiudad.text;
        Motor motor = Partida.NuevoJuego(0);
        Assert.Equal(0, DatosEternos.Instance.biomaElecto);
        Assert.Equal(40, motor.L);
        Assert.Equal(40 * 40, motor.mapa.Length);
        Assert.Contains("textoNombre: " + nombre, Partida.Orden("screen"));
        Partida.SinErrores();
    }

    [Fact]
    public void LosMapasDelDlcPidenComprarlo()
    {
        Partida.Empezar();
        Partida.Orden("call MainMenu MudarBioma 5");
        Assert.False(Partida.Menu(true).pley.gameObject.activeSelf);
        Assert.True(Partida.Menu(true).botonDLC.activeSelf);
        // Sent through Programa.Orden because Partida.Orden fails the test on any answer
        // containing error:.
        Assert.Contains("not available", Programa.Orden("call MainMenu PlayGame"));
        Assert.Equal(0, Bucle.Escena);

        Steamworks.SteamApps.ComprarDlcDePrueba(new Steamworks.AppId_t(2215480U));
        Partida.Orden("call MainMenu MudarBioma 5");
        Assert.True(Partida.Menu(true).pley.gameObject.activeSelf);
    }

    [Fact]
    public void UnMapaBloqueadoPideElCaminoQueLoAbre()
    {
        Partida.Empezar();
        Partida.Orden("call MainMenu MudarBioma 4", "call MainMenu ValidarBiomas 4");
        Assert.False(Partida.Menu(true).pley.interactable);
        Assert.Contains("not available", Programa.Orden("call MainMenu PlayGame"));

        // Marks map type 3 as won on its first path, which map 4 needs; ValidarBiomas runs again
        // so the button is re-checked.
        PlayerPrefs.SetInt("Victoria_3_" + Partida.Menu(true).PathsBioma(3)[0].nombreCodigo, 1);
        Partida.Orden("call MainMenu MudarBioma 4", "call MainMenu ValidarBiomas 4");
        Assert.True(Partida.Menu(true).pley.interactable);
    }
}
