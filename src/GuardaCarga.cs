/*
 * Saves and loads games as BinaryFormatter files in a folder under Unity's persistent data path.
 * SavePlayer writes the full game to <fecha>[autosave].urk, copies it over player.urk and, for
 * autosaves, prunes the oldest. The short and finished forms go through the same Guardar to
 * ...corto.urk and .urt files. Every load runs through Cargar, whose SoloPartidas binder limits
 * the readable types, and each Load method casts with as, so a file whose root is another allowed
 * type gives null.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class GuardaCarga
{
    //Los guardados van en persistentDataPath + caminho: <fecha>[autosave].urk con su <fecha>[autosave]corto.urk,
    //player.urk es el último guardado (Continuar) y las ciudades terminadas son <fecha>.urt
    private static string Carpeta()
    {
        return Application.persistentDataPath + DatosEternos.Instance.caminho;
    }

    private static string Nombre(string fecha, bool autosave)
    {
        // fecha must differ between saves, or a save overwrites the earlier one of the same kind.
        return Carpeta() + "/" + fecha + (autosave ? "autosave" : "");
    }

    public static void SavePlayer(Motor.Game game, string fecha, bool autosave)
    {
        string path = Nombre(fecha, autosave) + ".urk";
        Guardar(game, path);
        // Overwrite is needed once player.urk exists, else File.Copy throws; player.urk mirrors
        // the latest full save.
        File.Copy(path, Carpeta() + "/player.urk", true);

        if (autosave && DatosEternos.Instance.autosaveFreqDel > 0)
        {
            string[] autosaves = Directory.GetFiles(Carpeta(), "*autosave.urk");
            // Ordinal order is oldest first only if fecha sorts chronologically; with 5 autosaves
            // and autosaveFreqDel 3, k runs 0 and 1, deleting the first two.
            System.Array.Sort(autosaves, System.StringComparer.Ordinal);
            for (int k = 0; k < autosaves.Length - DatosEternos.Instance.autosaveFreqDel; k++)
            {
                File.Delete(autosaves[k]);
                // Also drops the short save that SavePlayerCorto wrote under the same name.
                File.Delete(autosaves[k].Replace(".urk", "corto.urk"));
            }
        }
    }

    public static void SavePlayerCorto(Motor.GameCorto game, string fecha, bool autosave)
    {
        Guardar(game, Nombre(fecha, autosave) + "corto.urk");
    }

    public static void SavePlayerTerminado(Motor.GameTerminado game, string fecha)
    {
        Guardar(game, Carpeta() + "/" + fecha + ".urt");
    }

    public static Motor.Game LoadPlayer(string path)
    {
        return Cargar(path) as Motor.Game;
    }

    public static Motor.GameCorto LoadPlayerCorto(string path)
    {
        return Cargar(path) as Motor.GameCorto;
    }

    public static Motor.GameTerminado LoadPlayerTerminado(string path)
    {
        return Cargar(path) as Motor.GameTerminado;
    }

    //Un guardado solo trae estas clases: cualquier otro tipo en el archivo no se lee
    public class SoloPartidas : SerializationBinder
    {
        private static readonly System.Type[] permitidos = { typeof(Motor.Game), typeof(Motor.GameCorto), typeof(Motor.GameTerminado),
            typeof(Motor.ConstruClaseCargar), typeof(Motor.EmplazamientoClass) };

        public override System.Type BindToType(string assemblyName, string typeName)
        {
            foreach (System.Type permitido in permitidos)
            {
                // assemblyName is ignored; any other name aborts the whole load with this
                // exception, which reaches the Load caller uncaught.
                if (permitido.FullName == typeName) return permitido;
            }
            throw new SerializationException("Un guardado no lleva " + typeName);
        }
    }

    private static void Guardar(object data, string path)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        using FileStream stream = new FileStream(path, FileMode.Create);
        formatter.Serialize(stream, data);
        stream.Close();
    }

    private static object Cargar(string path)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        // The binder must be set before Deserialize to take effect.
        formatter.Binder = new SoloPartidas();
        using FileStream stream = new FileStream(path, FileMode.Open);
        object data = formatter.Deserialize(stream);
        stream.Close();
        return data;
    }
}
