// Stand-in for the GeneraGuiaEasyTini mail library (the real one can't be had here): it sends
// with System.Net.Mail.SmtpClient. An empty servidorcorreos takes the configuration's default
// (system.net/mailSettings/smtp, read here: Mono's SmtpClient does not). An address that can't be read throws, as building the message
// does; a failed send answers its error text.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Configuration;
using System.Net;
using System.Net.Mail;

namespace GeneraGuiaEasyTini
{
    public class ADEnvioCorreo
    {
        public string UsuarioCorreo { get; set; }
        public string ClaveCorreo { get; set; }
        public string servidorcorreos { get; set; }

        public string EnviarCorreo(string de, string para, string copia, string asunto, string cuerpo, string adjunto)
        {
            return EnviarCorreoFiles(de, para, copia, asunto, cuerpo, string.IsNullOrEmpty(adjunto) ? new List<string>() : new List<string> { adjunto });
        }

        public string EnviarCorreoFiles(string de, string para, string copia, string asunto, string cuerpo, List<string> archivos)
        {
            using (MailMessage mensaje = new MailMessage())
            {
                mensaje.From = new MailAddress(de);
                foreach (string direccion in (para ?? "").Split(';'))
                    if (direccion.Trim() != "") mensaje.To.Add(direccion.Trim());
                foreach (string direccion in (copia ?? "").Split(';'))
                    if (direccion.Trim() != "") mensaje.CC.Add(direccion.Trim());
                mensaje.Subject = asunto;
                mensaje.Body = cuerpo;
                mensaje.IsBodyHtml = true;
                foreach (string archivo in archivos)
                    mensaje.Attachments.Add(new Attachment(archivo));
                try
                {
                    using (SmtpClient cliente = new SmtpClient())
                    {
                        SmtpSection configuracion = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                        if (!string.IsNullOrEmpty(servidorcorreos))
                        {
                            cliente.Host = servidorcorreos;
                            cliente.Credentials = new NetworkCredential(UsuarioCorreo, ClaveCorreo);
                        }
                        else if (configuracion != null)
                        {
                            cliente.DeliveryMethod = configuracion.DeliveryMethod;
                            cliente.PickupDirectoryLocation = configuracion.SpecifiedPickupDirectory.PickupDirectoryLocation;
                            if (!string.IsNullOrEmpty(configuracion.Network.Host))
                                cliente.Host = configuracion.Network.Host;
                            cliente.Port = configuracion.Network.Port;
                        }
                        cliente.Send(mensaje);
                    }
                    return "OK";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }
    }
}
