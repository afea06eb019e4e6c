/*
 * Checks the day–night cycle in a new game. Night turns the sun off and turns the moon, the house
 * window lights and bloom on, and day reverses this. The clock can be paused, and whether color
 * grading is on by day depends on the biome. Time is set with the Motor orders HacerDeNoche,
 * HacerDeDia and SumarHoraCicloDiaNoche, and results are read from the lights, the post-process
 * profile and the screen dump.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class DiaNocheTests
{
    /// <summary>
    /// Fetches the effect of type T from the Motor's post-process volume profile.
    /// </summary>
    static T Efecto<T>(Motor m) where T : PostProcessEffectSettings, new()
    {
        m.postProcesoGO.GetComponent<PostProcessVolume>().profile.TryGetSettings(out T e);
        return e;
    }

    [Fact]
    public void LaNocheApagaElSolYPrendeLasLucesDeLasCasas()
    {
        Partida.Empezar();
        Motor m = Partida.NuevoJuego(0);
        Renderer luz = null; // una casa cuyo modelo tiene ventanas con luz
        // Tries empty, dry tiles one by one and builds a villa on each, until a model has a child
        // tagged luces with a MeshRenderer.
        foreach (var (i, j) in from a in Enumerable.Range(5, m.L - 10) from b in Enumerable.Range(5, m.L - 10)
                               where m.mapa[a, b].tipoEsc == Motor.TipoEscaque.nada && !m.mapa[a, b].aguaBase select (a, b))
        {
            m.Construir(m.cidString2int("villa"), i, j, m.cid2figura("villa", i, j), false, true);
            luz = m.mapa[i, j].Objeto.transform.Cast<Transform>().FirstOrDefault(t => t.tag == "luces")?.GetComponent<MeshRenderer>();
            if (luz != null) break;
        }
        Color dia = m.DirectionalLight.color;
        // During the day the window lights start off.
        Assert.False(luz.enabled);

        Partida.Orden("call Motor HacerDeNoche");
        Assert.Contains("MostrarHora: 3:00", Partida.Orden("screen"));
        Assert.True(m.noche);
        Assert.False(m.luzSolar.activeSelf);
        Assert.True(m.luzLunar.activeSelf);
        Assert.True(luz.enabled);
        Assert.True(Efecto<Bloom>(m).enabled.value);
        // The night light's red must be under half of the day's, and the fog's green under 0.5.
        Assert.True(m.DirectionalLight.color.r < dia.r / 2 && RenderSettings.fogColor.g < 0.5f);

        Partida.Orden("call Motor SumarHoraCicloDiaNoche 2");
        Assert.Equal(2f, m.horaDia, 3); // de noche el reloj va a media marcha

        Partida.Orden("call Motor HacerDeDia");
        Assert.Contains("MostrarHora: 11:00", Partida.Orden("screen"));
        Assert.False(m.noche);
        Assert.True(m.luzSolar.activeSelf);
        Assert.False(luz.enabled);
        Assert.False(Efecto<Bloom>(m).enabled.value);
        Partida.Orden("call Motor SumarHoraCicloDiaNoche 3");
        Assert.Equal(-1f, m.luzSolar.transform.forward.y, 2); // el sol a mediodía cae a plomo
        // At that hour the sun's intensity is expected to be 0.7.
        Assert.Equal(0.7f, m.luzSolar.GetComponent<Light>().intensity, 2);
        Partida.SinErrores();
    }

    [Fact]
    public void ElRelojSolarAvanzaSoloSinPausa()
    {
        Partida.Empezar();
        Motor m = Partida.NuevoJuego(0);
        float h = m.horaDia;
        Partida.Orden("frames 100");
        Assert.True(m.horaDia > h);

        // The first DesPausarCicloDia pauses the clock and stores 0 under avanzaLuzSolito; the
        // second call starts it again.
        Partida.Orden("call Motor DesPausarCicloDia");
        Assert.Equal(0, PlayerPrefs.GetInt("avanzaLuzSolito"));
        h = m.horaDia;
        Partida.Orden("frames 100");
        Assert.Equal(h, m.horaDia);

        Partida.Orden("call Motor DesPausarCicloDia", "frames 100");
        Assert.True(m.horaDia > h);
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(4, true)]
    public void LasRuinasTienenSiempreSuColor(int bioma, bool deDia)
    {
        Partida.Empezar();
        // A win is stored for the first path of biome 3 before the game starts.
        PlayerPrefs.SetInt("Victoria_3_" + Partida.Menu(true).PathsBioma(3)[0].nombreCodigo, 1);
        Motor m = Partida.NuevoJuego(bioma);
        Partida.Orden("call Motor HacerDeDia");
        // During the day color grading is on for biome 4 and off for biome 0; at night it is on
        // for both.
        Assert.Equal(deDia, Efecto<ColorGrading>(m).enabled.value);
        Partida.Orden("call Motor HacerDeNoche");
        Assert.True(Efecto<ColorGrading>(m).enabled.value);
    }
}
