/*
 * Checks that small per-frame behaviours move or change as frames pass. The first test covers
 * objects the Motor spawns in a real game: an alert, rotating parts and the bird sound. The second
 * test covers loose components added to bare GameObjects. Time advances through "frames" orders,
 * and positions, angles, alpha and active flags are compared against formulas taken at the last
 * frame's time, Time.time minus Bucle.paso.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConductasTests
{
    /// <summary>
    /// Instantiates the prefab at pos, tilted 90 degrees about X, and returns the requested
    /// component from it.
    /// </summary>
    static T Poner<T>(GameObject molde, Vector3 pos) where T : Component =>
        UnityEngine.Object.Instantiate(molde, pos, Quaternion.Euler(90f, 0f, 0f)).GetComponent<T>();

    [Fact] // los objetos que el Motor instancia
    public void LasAlertasAspasYSonidosDelMundoSeMuevenCuadroACuadro()
    {
        Partida.Empezar();
        Motor m = Partida.NuevoJuego(0);
        // Tile (10,10) gets a negative patience before PonerAlerta puts an alert on it.
        m.mapa[10, 10].miPaciencia = -10;
        m.PonerAlerta(10, 10);
        Transform alerta = m.mapa[10, 10].Objeto.transform.Cast<Transform>().First(t => t.tag == "alerta");
        Vector3 puesta = alerta.position;
        Partida.Orden("frames 2");
        // In air mode the alert moves 15 units in two frames and faces along the line from the
        // camera.
        Assert.Equal(15f, Vector3.Distance(puesta, alerta.position), 2);
        Assert.True(Vector3.Dot(alerta.forward, (alerta.position - Camera.main.transform.position).normalized) > 0.99f);
        // With airMode off, the alert goes back to where it was placed within one frame.
        m.ControlSc.airMode = false;
        Partida.Orden("frames 1");
        Assert.Equal(0f, Vector3.Distance(puesta, alerta.position), 2);

        rotaObjeto aspa = Poner<rotaObjeto>(m.Rotadores[0], new Vector3(5, 0, 5));
        rotaObjeto bomba = Poner<rotaObjeto>(m.Rotadores[2], new Vector3(7, 0, 5));
        // With parcial set, rotor 2 swings back and forth; with avanzar set, rotor 3 moves away
        // from posInicial, which is set here to where it starts.
        bomba.parcial = true;
        rotaObjeto metro = Poner<rotaObjeto>(m.Rotadores[3], new Vector3(9, 0, 5));
        metro.avanzar = true;
        metro.posInicial = metro.loRoto.transform.position;
        efectosSonido pajaro = Poner<efectosSonido>(m.Chincol, Vector3.zero);
        // Two one-second clips with a half-second wait; after 200 frames the bird must have played
        // between 3 and 7 times.
        pajaro.clips = new[] { new AudioClip { name = "a", length = 1f }, new AudioClip { name = "b", length = 1f } };
        pajaro.espera = 0.5f;
        Partida.Orden("frames 2");
        Quaternion giro = aspa.loRoto.transform.localRotation;
        Partida.Orden("frames 38");
        Assert.NotEqual(giro, aspa.loRoto.transform.localRotation);
        // The swing angle at the last frame is the sine of that time multiplied by vitesse plus
        // 0.4, scaled by 25 and shifted by 5 degrees.
        float oscila = Mathf.Sin((Time.time - Bucle.paso) * (bomba.vitesse + 0.4f)) * 25f + 5f;
        Assert.Equal(0f, Mathf.DeltaAngle(bomba.loRoto.transform.localEulerAngles.y, oscila), 1);
        Assert.True(metro.loRoto.activeSelf && Vector3.Distance(metro.posInicial, metro.loRoto.transform.position) > 3f);
        Partida.Orden("frames 160");
        Assert.False(metro.loRoto.activeSelf); // bajó y se esconde
        Assert.InRange(pajaro.toco, 3, 7);
        Assert.Contains(pajaro.GetComponent<AudioSource>().clip, pajaro.clips);
        Partida.SinErrores();
    }

    [Fact] // las conductas que ningún código pone; en un objeto propio
    public void LasConductasSueltasCambianCuadroACuadro()
    {
        Partida.Empezar();
        // Tagging the camera MainCamera lets Camera.main find it at (0,50,-50), so the sign's
        // forward points from the origin toward it, (0,1,-1) normalised.
        new GameObject("camara", typeof(Camera)) { tag = "MainCamera" }.transform.position = new Vector3(0, 50, -50);
        var flecha = new GameObject("flecha").AddComponent<flechita>();
        var brillo = new GameObject("brillo", typeof(Image)).AddComponent<parpadeoPiola>();
        var cartel = new GameObject("cartel").AddComponent<Bilweas>();
        var mascara = new GameObject("mascara").AddComponent<ajustaMask>();
        mascara.queMiro = new GameObject("lista", typeof(RectTransform));
        mascara.queMato = new GameObject("barra");
        mascara.maxH = 200;
        var arbol = new GameObject("arbol").AddComponent<Arbol>();
        arbol.edad = 50;
        arbol.transform.localScale = new Vector3(.1f, .02f, .1f);
        new GameObject("control").AddComponent<Controller>();
        var salida = new StringWriter();
        TextWriter antes = Console.Error;
        // Console.Error is captured while W is held for 11 frames, to catch what Controller writes
        // there.
        Console.SetError(salida);
        Partida.Orden("key down W", "frames 11", "key up W");
        Console.SetError(antes);
        float t = Time.time - Bucle.paso; // el del último cuadro

        Assert.Contains("agac", salida.ToString());
        Assert.DoesNotContain("bagac", salida.ToString());
        // The arrow's height follows 30 × (1 + sin(πt)), and the image's alpha follows 0.5 + 0.5
        // sin(3.8t).
        Assert.Equal(30f * (1 + Mathf.Sin(Mathf.PI * t)), flecha.transform.position.y, 2);
        Assert.Equal(0.5f + 0.5f * Mathf.Sin(t * 3.8f), brillo.GetComponent<Image>().color.a, 2);
        // Girar(false) turns the arrow to 90 degrees on Z and moves it to a positive x.
        flecha.Girar(false);
        Partida.Orden("frames 1");
        Assert.Equal(90f, flecha.transform.eulerAngles.z, 2);
        Assert.True(flecha.transform.position.x > 0);
        Assert.True(Vector3.Dot(cartel.transform.forward, new Vector3(0, 1, -1).normalized) > 0.99f);
        Assert.False(mascara.queMato.activeSelf);
        // A list 300 high goes past maxH 200, so the bar is switched on; at height 0 it stayed
        // off.
        mascara.queMiro.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 300);
        Partida.Orden("frames 1");
        Assert.True(mascara.queMato.activeSelf);
        Assert.Equal(0.02f, arbol.transform.position.y, 3);
        Assert.Equal(0.1f, arbol.transform.localScale.y, 3); // its starting height times edad / 10
        Partida.SinErrores();
    }
}
