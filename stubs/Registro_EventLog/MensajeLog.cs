// Stand-in for the Registro_EventLog library (the real one can't be had here): it writes
// each entry as a line of Registro_EventLog.log in the temporary folder.
using System;
using System.IO;

namespace Registro_EventLog
{
    public class MensajeLog
    {
        public enum EventLogEntryType
        {
            Information = 4
        }

        public static void Mensaje(string origen, string mensaje, EventLogEntryType tipo)
        {
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "Registro_EventLog.log"),
                DateTime.Now.ToString("s") + " " + tipo + " " + origen + ": " + mensaje + Environment.NewLine);
        }
    }
}
