/*
 * Drives a remote controller over a line-based TCP text protocol: requests are ASCII key:value
 * fields separated by pipes and ended with CRLF, and each reply is one line parsed by string
 * slicing. BusConnect opens the socket and logs in; later calls share its stream and reader,
 * writing one request and reading the next line, so replies match requests only by order.
 * SetaSaida sends acionar_rele, LeituraEntrada reads one sensor, and RespostaEventoAutomatico
 * polls tag events, caching ones meant for other devices. init registers this assembly's device
 * classes, and execute dispatches their commands by reflection.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Lorrara.EVDERIX.Lib;
using System.Reflection;
using System.Linq;
using System.Diagnostics;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public class ModbusIPIntelbrasRemote : IHRFDevice
    {
        /// <summary>
        /// Milliseconds; used both as the socket read and write timeout and as the lifetime of
        /// entries in historicoDefault.
        /// </summary>
        private const int TIMEOUT_CONEXAO = 3000;

        /// <summary>
        /// The {0} survives MontaComandoLogin's first format and is filled with the total request
        /// length on the second pass.
        /// </summary>
        private const string LOGIN_COMMAND = "login|tam:{0}|usuario:{1}|sen:{2}|ver:Lorrara Sistemas|";
        /// <summary>
        /// tam is the byte count of the whole request including the trailing CRLF: these 17
        /// characters plus 2 give 19.
        /// </summary>
        private const string SENSOR_COMMAND = "st_sensor|tam:19|";
        /// <summary>
        /// With a one-digit relay number the text is 27 characters, and CRLF brings it to the 29 in
        /// tam.
        /// </summary>
        private const string ACIONAR_RELE_COMMAND = "acionar_rele|tam:29|rele:{0}|";
        /// <summary>
        /// Asks for user events only (usuario:1, dispositivo:0, mip:0); 64 characters plus CRLF
        /// give the 66 in tam.
        /// </summary>
        private const string HABILITAR_EVENTOS_SCA_COMMAND = "hab_desab_eventos_prot_sca|tam:66|usuario:1|dispositivo:0|mip:0|";

        /// <summary>
        /// These two-character codes are compared with fixed slices of a decoded event: chars 10-11
        /// of the usuario payload, then the type and status fields.
        /// </summary>
        private const string REQUISICAO_SUCESSO = "0A";
        private const string TIPO_TAG = "01";
        private const string STATUS_EVENTO = "00";

        /// <summary>
        /// BusDisconnect closes the connection only while this counter is zero; this class reads it
        /// but never changes it.
        /// </summary>
        public int CONEXOES_ATIVAS = 0;
        static public string ModbusInstanceName = "CLPIntelbrasRemote";

        /// <summary>
        /// Events already matched to their device and stamped in DataAdicionada; entries expire
        /// after TIMEOUT_CONEXAO ms and are consumed by ResponseFromThisDisp.
        /// </summary>
        private List<EventoProtScaCommand> historicoDefault = new List<EventoProtScaCommand>();
        /// <summary>
        /// Valid accepted tag events that arrived while a different device was being polled; kept
        /// up to 30000 ms until ResponseFromAnotherDisp hands one to its device.
        /// </summary>
        private List<EventoProtScaCommand> historicoEventos = new List<EventoProtScaCommand>();

        /// <summary>
        /// BusConnect replaces the client, _s and _sr together; the other methods use _s and _sr
        /// directly, so they need a prior successful BusConnect.
        /// </summary>
        private TcpClient _tcpClient;
        private System.IO.Stream _s;
        private System.IO.StreamReader _sr;

        public Config Config = new Config();

        /// <summary>
        /// False before the first connect and after BusDisconnect or a failed login, since those
        /// leave _tcpClient null.
        /// </summary>
        public bool Status { get { return _tcpClient != null ? _tcpClient.Connected : false; } }

        public override void init()
        {
            base.init();
            // Scans every type in this assembly that implements IIntelbrasRemote; abstract ones
            // are skipped, and concrete ones need a public parameterless constructor for
            // Activator.CreateInstance.
            foreach (Type type in Assembly.GetAssembly(typeof(ModbusIPIntelbrasRemote)).GetTypes()
            .Where(x => x.GetInterface(typeof(IIntelbrasRemote).FullName) != null))
            {
                if (type.IsAbstract == false)
                {
                    IIntelbrasRemote r = Activator.CreateInstance(type) as IIntelbrasRemote;
                    if (r is IHRFDevice)
                    {
                        // Each child gets a back-reference to this instance, and its GetDeviceName
                        // result becomes both its DeviceName and its key in Devices, which execute
                        // looks up later.
                        r.SetModbus(this);
                        IHRFDevice rtemp = (IHRFDevice)r;
                        rtemp.DeviceName = r.GetDeviceName();
                        this.Devices[r.GetDeviceName()] = rtemp;
                    }
                }
            }
        }

        //RETORNA AS CONFIGURAÇÕES ATUAIS
        public override byte[] getConfig()
        {
            // Reports every Config field, password included; Porta goes out as decimal text and an
            // rfid id of 0 as an empty string rather than 0.
            return Lorrara.EVDERIX.Lib.XMLTools.createSuccessResponse(new Dictionary<string, string>
            {
                { "device_id", DeviceName },
                { "ip", Config.Ip },
                { "porta", Convert.ToString(Config.Porta) },

                { "usuario", Config.usuario},
                { "senha", Config.senha},
                { "saidaCancela1", Config.saidaCancela1},
                { "saidaCancela2", Config.saidaCancela2},
                { "saidaCancela3", Config.saidaCancela3},
                { "sensorAbertaCancela1", Config.sensorAbertaCancela1},
                { "sensorAbertaCancela2", Config.sensorAbertaCancela2},
                { "sensorAbertaCancela3", Config.sensorAbertaCancela3},
                { "sensorFechadaCancela1", Config.sensorFechadaCancela1},
                { "sensorFechadaCancela2", Config.sensorFechadaCancela2},
                { "sensorFechadaCancela3", Config.sensorFechadaCancela3},
                { "sensor1", Config.sensor1},
                { "sensor2", Config.sensor2},
                { "sensor3", Config.sensor3},
                { "idMip1000Rfid1", !Config.idMip1000Rfid1.Equals(0) ? Convert.ToString(Config.idMip1000Rfid1) : string.Empty},
                { "idMip1000Rfid2", !Config.idMip1000Rfid2.Equals(0) ? Convert.ToString(Config.idMip1000Rfid2) : string.Empty},
                { "idMip1000Rfid3", !Config.idMip1000Rfid3.Equals(0) ? Convert.ToString(Config.idMip1000Rfid3) : string.Empty},
                { "idMip1000Rfid4", !Config.idMip1000Rfid4.Equals(0) ? Convert.ToString(Config.idMip1000Rfid4) : string.Empty},
                { "idMip1000Rfid5", !Config.idMip1000Rfid5.Equals(0) ? Convert.ToString(Config.idMip1000Rfid5) : string.Empty}
            }, null);
        }

        //SALVA AS NOVAS CONFIGURAÇÕES
        public override void setConfig(byte[] data)
        {
            // An empty payload leaves the current Config untouched; otherwise every field is
            // overwritten, so a key absent from the payload takes whatever XMLTools returns for
            // it.
            if (data.Length == 0)
            {
                return;
            }

            this.Config.Ip = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "ip");
            this.Config.Porta = (ushort)Lorrara.EVDERIX.Lib.XMLTools.extractIntParam(data, "porta");

            this.Config.usuario = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "usuario");
            this.Config.senha = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "senha");
            this.Config.saidaCancela1 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "saidaCancela1");
            this.Config.saidaCancela2 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "saidaCancela2");
            this.Config.saidaCancela3 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "saidaCancela3");
            this.Config.sensorAbertaCancela1 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "sensorAbertaCancela1");
            this.Config.sensorAbertaCancela2 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "sensorAbertaCancela2");
            this.Config.sensorAbertaCancela3 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "sensorAbertaCancela3");
            this.Config.sensorFechadaCancela1 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "sensorFechadaCancela1");
            this.Config.sensorFechadaCancela2 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "sensorFechadaCancela2");
            this.Config.sensorFechadaCancela3 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "sensorFechadaCancela3");
            this.Config.sensor1 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "sensor1");
            this.Config.sensor2 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "sensor2");
            this.Config.sensor3 = Lorrara.EVDERIX.Lib.XMLTools.extractStringParam(data, "sensor3");
            this.Config.idMip1000Rfid1 = Lorrara.EVDERIX.Lib.XMLTools.extractIntParam(data, "idMip1000Rfid1");
            this.Config.idMip1000Rfid2 = Lorrara.EVDERIX.Lib.XMLTools.extractIntParam(data, "idMip1000Rfid2");
            this.Config.idMip1000Rfid3 = Lorrara.EVDERIX.Lib.XMLTools.extractIntParam(data, "idMip1000Rfid3");
            this.Config.idMip1000Rfid4 = Lorrara.EVDERIX.Lib.XMLTools.extractIntParam(data, "idMip1000Rfid4");
            this.Config.idMip1000Rfid5 = Lorrara.EVDERIX.Lib.XMLTools.extractIntParam(data, "idMip1000Rfid5");
        }

        public virtual void BusConnect()
        {
            // A new client is built only when none is live; on an open connection the reader's
            // buffered text is dropped so the next ReadLine starts from fresh data.
            if (!Status)
            {
                // The TcpClient constructor connects synchronously; an unreachable endpoint throws
                // here, before the timeouts are set.
                _tcpClient = new TcpClient(Config.Ip, Config.Porta);
                _s = _tcpClient.GetStream();
                _sr = new System.IO.StreamReader(_s);

                // Both timeouts are set before the login exchange, so a silent controller makes
                // ReadLine fail after TIMEOUT_CONEXAO ms instead of waiting indefinitely.
                _s.WriteTimeout = TIMEOUT_CONEXAO;
                _sr.BaseStream.ReadTimeout = TIMEOUT_CONEXAO;

                var loginCommand = MontaComandoLogin();
                var bytes = GetBytes(loginCommand);
                _s.Write(bytes, 0, bytes.Length);

                // The login reply must be one CRLF-terminated line; any error code other than OK
                // closes the connection and throws.
                var responseLogin = _sr.ReadLine();
                var retLogin = ConverteRetornoLogin(responseLogin);

                if (retLogin.erro != LoginCommand.ErroLogin.OK)
                {
                    Logger.Log("Não foi possivel realizar o Login. Retorno: " + retLogin.erro, EventLogEntryType.Information);
                    _sr.Close();
                    _tcpClient.Close();
                    _tcpClient = null;
                    throw new Exception("Não foi possivel realizar o Login. Retorno: " + retLogin.erro);
                }
            }
            else
            {
                _sr.DiscardBufferedData();
            }
        }

        public virtual void BusDisconnect()
        {
            if (CONEXOES_ATIVAS == 0)
            {
                // Teardown runs under a lock on this instance; a failure while closing the reader
                // is swallowed so the client is still closed and cleared.
                lock (this)
                {
                    if (_sr != null)
                    {
                        try
                        {
                            _sr.Close();
                        }
                        catch { }
                    }

                    if (_tcpClient != null)
                    {
                        // Close runs only on a connected client, but the field is cleared either
                        // way, so Status reads false and the next BusConnect builds a new client.
                        if (_tcpClient.Connected)
                        {
                            _tcpClient.Close();
                        }

                        _tcpClient = null;
                    }
                }
            }
        }

        public virtual void SetaSaida(int posicao)
        {
            // Sends acionar_rele for the given position and reads one reply line; any error digit
            // other than ErroRele.OK is logged and thrown.
            var command = string.Format(ACIONAR_RELE_COMMAND, posicao);
            var bytes = GetBytes(command);
            _s.Write(bytes, 0, bytes.Length);

            var response = _sr.ReadLine();
            var retAcionarRele = ConverteRetornoRele(response);

            if (retAcionarRele != ErroRele.OK)
            {
                Logger.Log("Leitura não foi bem-sucedida. Retorno: " + retAcionarRele.ToString(), EventLogEntryType.Information);
                throw new Exception("Leitura não foi bem-sucedida. Retorno: " + retAcionarRele.ToString());
            }
        }

        public virtual bool LeituraEntrada(int posicao)
        {
            return Leitura(posicao);
        }

        private bool Leitura(int posicao)
        {
            // Each call asks for the status of every sensor and then picks the entry numbered
            // posicao, so positions count from 1 as in ConverteStatusSensores.
            var bytes = GetBytes(SENSOR_COMMAND);
            _s.Write(bytes, 0, bytes.Length);

            var response = _sr.ReadLine();

            // ReadLine yields null once the stream has ended, and an empty line also counts as no
            // reply.
            if (string.IsNullOrEmpty(response))
            {
                Logger.Log("Leitura não foi bem-sucedida durante a leitura de Status do sensores: Não houve resposta da CLP!", EventLogEntryType.Information);
                throw new Exception("Leitura não foi bem-sucedida durante a leitura de Status do sensores: Não houve resposta da CLP!");
            }

            var statusSensores = ConverteStatusSensores(response);

            var dadosSensoresArray = statusSensores.FirstOrDefault(x => x.NumeroSensor == posicao);
            if (dadosSensoresArray != null)
            {
                //LÓGICA NÃO INVERTIDA
                if (dadosSensoresArray.LogicaSensorCommand == SensorCommand.LogicaSensor.NORMAL)
                {
                    // Under NORMAL logic ON reads true and OFF false; ALARME or INDEFINIDO match
                    // neither branch and fall through to the exception after the if chain.
                    if (dadosSensoresArray.StatusSensorCommand == SensorCommand.StatusSensorClp.ON)
                    {
                        return true;
                    }
                    else if (dadosSensoresArray.StatusSensorCommand == SensorCommand.StatusSensorClp.OFF)
                    {
                        return false;
                    }
                }
                //LÓGICA INVERTIDA
                else if (dadosSensoresArray.LogicaSensorCommand == SensorCommand.LogicaSensor.INVERTIDA)
                {
                    // Under INVERTIDA the mapping flips: ON reads false and OFF true, so a reply
                    // entry s2:0,1 reads true for position 2.
                    if (dadosSensoresArray.StatusSensorCommand == SensorCommand.StatusSensorClp.ON)
                    {
                        return false;
                    }
                    else if (dadosSensoresArray.StatusSensorCommand == SensorCommand.StatusSensorClp.OFF)
                    {
                        return true;
                    }
                }
                else if (dadosSensoresArray.StatusSensorCommand == SensorCommand.StatusSensorClp.ALARME || dadosSensoresArray.StatusSensorCommand == SensorCommand.StatusSensorClp.INDEFINIDO)
                {
                    // Reached only when the logic digit is neither NORMAL nor INVERTIDA and the
                    // status is ALARME or INDEFINIDO.
                    Logger.Log("Leitura de cancelas não foi bem-sucedida. Motivo: "+ dadosSensoresArray.StatusSensorCommand, EventLogEntryType.Information);
                    throw new Exception("Leitura de cancelas não foi bem-sucedida. Motivo: " + dadosSensoresArray.StatusSensorCommand);
                }
            }
            else
            {
                Logger.Log("Não foi localizado os dados da porta de entrada nº " + posicao, EventLogEntryType.Information);
                throw new Exception("Não foi localizado os dados da porta de entrada nº " + posicao);
            }

            // Reached when a known logic meets an ALARME or INDEFINIDO status, or when no branch
            // above matched.
            Logger.Log("Não foi localizado os dados da porta de entrada nº " + posicao, EventLogEntryType.Information);
            throw new Exception("Não foi localizado os dados da porta de entrada nº " + posicao);
        }

        public void HabilitaEventoProtSca()
        {
            // Succeeds only if the reply reports usuario:1; the erro, dispositivo and mip values
            // are parsed but not checked.
            var bytes = GetBytes(HABILITAR_EVENTOS_SCA_COMMAND);
            _s.Write(bytes, 0, bytes.Length);

            var response = _sr.ReadLine();
            var habEventosRetorno = ConverteRetornoHabEventos(response);
            if (habEventosRetorno.Usuario != HabilitaEventosProtScaCommand.EventoAtivo.ATIVO)
            {
                Logger.Log("Não foi habilitado os eventos de usuários no MIP1000 durante chamada.", EventLogEntryType.Information);
                throw new Exception("Não foi habilitado os eventos de usuários no MIP1000 durante chamada.");
            }
        }

        public EventoProtScaCommand RespostaEventoAutomatico(int idDispositivo)
        {
            // Cached events are tried first, so no socket read happens when an earlier call
            // already received this device's event.
            EventoProtScaCommand eventoRetorno = ResponseFromThisDisp(idDispositivo);
            if (eventoRetorno != null)
            {
                return eventoRetorno;
            }

            // An event stored while another device was polled is moved into historicoDefault
            // before it is returned, so a repeat call for this device within TIMEOUT_CONEXAO ms
            // gets it once more from ResponseFromThisDisp.
            eventoRetorno = ResponseFromAnotherDisp(idDispositivo);
            if (eventoRetorno != null)
            {
                eventoRetorno.DataAdicionada = DateTime.Now;
                historicoDefault.Add(eventoRetorno);
                return eventoRetorno;
            }

            // Returns null without reading when the socket reports no pending bytes and Peek finds
            // nothing in the reader, so a poll with nothing waiting skips ReadLine.
            if (_tcpClient.Available == 0 && _sr.Peek() < 0)
            {
                return null;
            }

            // One event line is consumed per call; further queued lines wait for later calls.
            string response = _sr.ReadLine();
            var evento = ConverteEventoProtSca(response);

            //Evento é Válido? Equipamento que acionou é o esperado? Evento de TAG? e Se o resultado da ação foi aceito?
            if (evento.Valido && evento.Tipo == TIPO_TAG && evento.Status == STATUS_EVENTO && evento.IdDispositivo == idDispositivo)
            {
                // Stored in historicoDefault as well as returned, so the next call for this device
                // within TIMEOUT_CONEXAO ms returns it once more.
                evento.DataAdicionada = DateTime.Now;
                historicoDefault.Add(evento);
                return evento;
            }
            else
            {
                // The {0} is filled with the expected device id when the message is logged, and
                // each failed check appends its own reason.
                var messageLog = "Logs de evento automático do dispositivo: {0}.";
                if (!evento.Valido)
                {
                    messageLog += " Evento não é valido.";
                }
                if (evento.IdDispositivo != idDispositivo)
                {
                    messageLog = messageLog + " O dispositivo (" + evento.IdDispositivo + ") não era esperado. Dispositivo esperado (" + idDispositivo + ").";
                }
                if (evento.Tipo != TIPO_TAG)
                {
                    messageLog += " O tipo de evento não corresponde a uma TAG.";
                }
                if (evento.Status != STATUS_EVENTO)
                {
                    messageLog += " O status do evento não é EVENTO_ACESSO_LIBERADO.";
                }

                // Only a valid, accepted tag event for a different device is kept, in
                // historicoEventos, for that device's own call within 30000 ms; every other
                // mismatch is dropped after logging.
                if (evento.Valido && evento.Tipo == TIPO_TAG && evento.Status == STATUS_EVENTO && evento.IdDispositivo != idDispositivo)
                {
                    evento.DataAdicionada = DateTime.Now;
                    historicoEventos.Add(evento);
                }

                Logger.Log(string.Format(messageLog, idDispositivo), EventLogEntryType.Information);
                return null;
            }
        }

        internal byte[] GetBytes(string msg)
        {
            // ASCII maps each char to one byte, with non-ASCII chars becoming '?', so an array
            // sized from msg.Length holds the text followed by CR (13) and LF (10);
            // SENSOR_COMMAND's 17 characters become 19 bytes, matching its tam:19.
            var bytes = System.Text.Encoding.ASCII.GetBytes(msg);
            var bytesWithCharFinal = new byte[msg.Length + 2];

            for (var i = 0; i < bytes.Length; i++)
            {
                bytesWithCharFinal[i] = bytes[i];
            }

            bytesWithCharFinal[bytesWithCharFinal.Length - 2] = 13;
            bytesWithCharFinal[bytesWithCharFinal.Length - 1] = 10;
            return bytesWithCharFinal;
        }

        internal int GetResultHex(string hex)
        {
            // BitConverter uses the machine's byte order, so on a little-endian machine this
            // reverses an 8-digit hex value: "01000000" parses to 0x01000000, yields bytes 00 00
            // 00 01, and re-reading those as hex gives 1.
            byte[] bytes = BitConverter.GetBytes(Convert.ToInt32(hex, 16));
            string result_carde = "";

            foreach (byte par in bytes)
                result_carde += par.ToString("X2");

            return Convert.ToInt32(result_carde, 16);
        }

        internal EventoProtScaCommand ResponseFromThisDisp(int idDispositivo)
        {
            EventoProtScaCommand eventoRetorno = null;
            if (historicoDefault.Count > 0)
            {
                // Entries older than TIMEOUT_CONEXAO ms are purged first; the first remaining
                // match for the device is removed and returned, otherwise null, and the break
                // right after Remove ends the foreach before the changed list is enumerated again.
                historicoDefault.RemoveAll(x => DateTime.Now.Subtract(x.DataAdicionada).TotalMilliseconds > TIMEOUT_CONEXAO);
                foreach (var item in historicoDefault)
                {
                    if (item.Valido && item.Tipo == TIPO_TAG && item.Status == STATUS_EVENTO && item.IdDispositivo == idDispositivo)
                    {
                        eventoRetorno = item;
                        if (historicoDefault.Any(x => x == eventoRetorno))
                        {
                            historicoDefault.Remove(eventoRetorno);
                        }
                        break;
                    }
                }
            }
            return eventoRetorno;
        }

        internal EventoProtScaCommand ResponseFromAnotherDisp(int idDispositivo)
        {
            EventoProtScaCommand eventoRetorno = null;
            if (historicoEventos.Count > 0)
            {
                // Same scheme as ResponseFromThisDisp, but entries live 30000 ms; the break after
                // Remove likewise ends the enumeration of the changed list.
                historicoEventos.RemoveAll(x => DateTime.Now.Subtract(x.DataAdicionada).TotalMilliseconds > 30000);
                foreach (var item in historicoEventos)
                {
                    if (item.Valido && item.Tipo == TIPO_TAG && item.Status == STATUS_EVENTO && item.IdDispositivo == idDispositivo)
                    {
                        eventoRetorno = item;
                        if (historicoEventos.Any(x => x == eventoRetorno))
                        {
                            historicoEventos.Remove(eventoRetorno);
                        }
                        break;
                    }
                }
            }

            return eventoRetorno;
        }

        internal IDictionary<string, string> execute(string deviceId, string action, IDictionary<string, string> prms)
        {
            // A non-empty prms is passed as the single argument; an empty one invokes action with
            // no arguments, matching commands such as lerRFID and reset that declare none.
            var args = new object[] { };
            if (prms.Count > 0)
            {
                args = new object[] { prms };
            }

            var dev = Devices[deviceId];
            // action must name a public method of the device's runtime type, and its return value
            // is cast to IDictionary<string, string>.
            return (IDictionary<string, string>)dev.GetType().GetMethod(action).Invoke(dev, args);
        }

        private string MontaComandoLogin()
        {
            // usuario and senha are filled in while {0} is written back, so the length can be
            // inserted once the rest of the text is known.
            var loginCommand = string.Format(LOGIN_COMMAND, "{0}", Config.usuario, Config.senha);
            // size is the final text length: drop the 3-character placeholder and add the digit
            // count of that shorter length; +2 covers CRLF. With usuario "ab" and senha "cd" the
            // template has 53 chars, 50 without the placeholder, size 52 and tam:54, which equals
            // the 52-character command plus CRLF.
            var size = loginCommand.Length - 3 + (loginCommand.Length - 3).ToString().Length;
            return string.Format(loginCommand, size + 2);
        }

        private List<SensorCommand> ConverteStatusSensores(string response)
        {
            List<SensorCommand> sensoresRetorno = new List<SensorCommand>();

            // Dropping the fixed reply header leaves text that starts with the |s1: token.
            response = response.Replace("resp_st_sensor|tam:80", "");

            var numSensor = 1;

            // Walks sensors 1, 2, 3 and so on, stopping at the first number whose |sN: token is
            // absent, so a gap ends the list.
            while (numSensor != 0)
            {
                var stringSensor = "|s" + numSensor + ":";

                if (response.IndexOf(stringSensor) > -1)
                {
                    var sensor = new SensorCommand();

                    sensor.NumeroSensor = numSensor;
                    // Status is the digit right after the token and logic the digit after the
                    // first comma; both offsets assume the token now sits at the start, which
                    // holds because each parsed entry is cut out below.
                    sensor.StatusSensorCommand = (SensorCommand.StatusSensorClp)Convert.ToInt32(response.Substring(stringSensor.Length, 1));
                    sensor.LogicaSensorCommand = (SensorCommand.LogicaSensor)Convert.ToInt32(response.Substring(response.IndexOf(",") + 1, 1));

                    // For these int-backed enums GetHashCode gives the numeric value, so this
                    // rebuilds and removes the exact text just read: |s1:1,0|s2:0,1| yields sensor
                    // 1 ON and NORMAL, leaves |s2:0,1|, then yields sensor 2 OFF and INVERTIDA.
                    response = response.Replace(stringSensor + sensor.StatusSensorCommand.GetHashCode() + "," + sensor.LogicaSensorCommand.GetHashCode(), "");

                    sensoresRetorno.Add(sensor);

                    numSensor++;
                }
                else
                {
                    numSensor = 0;
                }
            }

            return sensoresRetorno;
        }

        private LoginCommand ConverteRetornoLogin(string response)
        {
            // Parsing starts at erro:, so the reply must contain it; without it IndexOf returns -1
            // and Substring throws.
            response = response.Replace(response.Substring(0, response.IndexOf("erro:")), "");
            var retornoLogin = new LoginCommand();

            if (response.StartsWith("erro:"))
            {
                // Only one digit is read, so erro:3| maps to USUARIO_INVALIDO; the erro:N| segment
                // is then cut so ver: comes next.
                retornoLogin.erro = (LoginCommand.ErroLogin)Convert.ToInt32(response.Substring(response.IndexOf("erro:") + 5, 1));
                response = response.Replace(response.Substring(response.IndexOf("erro:"), response.IndexOf("|") + 1), "");
            }

            if (response.StartsWith("ver:"))
            {
                // versao is the text between ver: and the next |; a reply without ver: leaves it
                // null.
                retornoLogin.versao = response.Substring(response.IndexOf("ver:") + 4, response.IndexOf("|") - 4);
                response = response.Replace(response.Substring(response.IndexOf("ver:"), response.IndexOf("|") + 1), "");
            }

            return retornoLogin;
        }

        private ErroRele ConverteRetornoRele(string response)
        {
            // Reads the single digit after erro: and casts it to ErroRele for SetaSaida to compare
            // with OK.
            return (ErroRele)Convert.ToInt32(response.Substring(response.IndexOf("erro:") + 5, 1));
        }

        private HabilitaEventosProtScaCommand ConverteRetornoHabEventos(string response)
        {
            // Fields are peeled from the front in the fixed order erro, usuario, dispositivo, mip;
            // one that is missing or out of order keeps its default, NAO_ATIVO for the flags.
            // erro:0|usuario:1|dispositivo:0|mip:0| gives Erro 0, Usuario ATIVO and the others
            // NAO_ATIVO.
            response = response.Replace(response.Substring(0, response.IndexOf("erro:")), string.Empty);
            var retornoHabEventosProtSca = new HabilitaEventosProtScaCommand();

            if (response.StartsWith("erro:"))
            {
                retornoHabEventosProtSca.Erro = Convert.ToInt32(response.Substring(response.IndexOf("erro:") + 5, 1));
                response = response.Replace(response.Substring(response.IndexOf("erro:"), response.IndexOf("|") + 1), string.Empty);
            }
            if (response.StartsWith("usuario:"))
            {
                retornoHabEventosProtSca.Usuario = (HabilitaEventosProtScaCommand.EventoAtivo)Convert.ToInt32(response.Substring(response.IndexOf("usuario:") + 8, 1));
                response = response.Replace(response.Substring(response.IndexOf("usuario:"), response.IndexOf("|") + 1), string.Empty);
            }
            if (response.StartsWith("dispositivo:"))
            {
                retornoHabEventosProtSca.Dispositivo = (HabilitaEventosProtScaCommand.EventoAtivo)Convert.ToInt32(response.Substring(response.IndexOf("dispositivo:") + 12, 1));
                response = response.Replace(response.Substring(response.IndexOf("dispositivo:"), response.IndexOf("|") + 1), string.Empty);
            }
            if (response.StartsWith("mip:"))
            {
                retornoHabEventosProtSca.Mip = (HabilitaEventosProtScaCommand.EventoAtivo)Convert.ToInt32(response.Substring(response.IndexOf("mip:") + 4, 1));
                response = response.Replace(response.Substring(response.IndexOf("mip:"), response.IndexOf("|") + 1), string.Empty);
            }
            return retornoHabEventosProtSca;
        }

        private EventoProtScaCommand ConverteEventoProtSca(string response)
        {
            // Parsing starts at usuario:, whose value runs to the next |.
            response = response.Replace(response.Substring(0, response.IndexOf("usuario:")), string.Empty);
            var eventoProtScaCommand = new EventoProtScaCommand();

            if (response.StartsWith("usuario:"))
            {
                // Because the text now begins at usuario:, the first | bounds the segment;
                // stripping the key leaves the hex payload.
                var parteUsuario = response.Substring(response.IndexOf("usuario:"), response.IndexOf("|"));
                parteUsuario = parteUsuario.Replace("usuario:", string.Empty);
                // Only a 96-character payload is decoded; any other length leaves Valido false and
                // Tipo and Status null, so RespostaEventoAutomatico logs the event as not valid.
                if (parteUsuario.Length == 96)
                {
                    // Fixed offsets: chars 10-11 must equal 0A, four 8-digit ids at 44, 52, 60 and
                    // 68 are byte-swapped by GetResultHex, and the two-digit type and status sit
                    // at 76 and 78.
                    eventoProtScaCommand.Valido = parteUsuario.Substring(10, 2).Equals(REQUISICAO_SUCESSO);
                    eventoProtScaCommand.IdEvento = GetResultHex(parteUsuario.Substring(44, 8));
                    eventoProtScaCommand.IdUsuario = GetResultHex(parteUsuario.Substring(52, 8));
                    eventoProtScaCommand.IdDispositivo = GetResultHex(parteUsuario.Substring(60, 8));
                    eventoProtScaCommand.IdTag = GetResultHex(parteUsuario.Substring(68, 8));
                    eventoProtScaCommand.Tipo = parteUsuario.Substring(76, 2);
                    eventoProtScaCommand.Status = parteUsuario.Substring(78, 2);
                }
                response = response.Replace(response.Substring(response.IndexOf("usuario:"), response.IndexOf("|") + 1), string.Empty);
            }
            if (response.StartsWith("data:"))
            {
                // The date runs from data: to the next | and must match dd/MM/yyyy HH:mm:ss, or
                // ParseExact throws FormatException.
                eventoProtScaCommand.Data = DateTime.ParseExact(response.Substring(response.IndexOf("data:") + 5, response.IndexOf("|") - 5), "dd/MM/yyyy HH:mm:ss", new System.Globalization.CultureInfo("pt-BR"));
                response.Replace(response.Substring(response.IndexOf("data:"), response.IndexOf("|") + 1), string.Empty);
            }

            return eventoProtScaCommand;
        }
    }
}
