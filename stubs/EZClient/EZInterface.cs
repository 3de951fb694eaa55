// Stand-in for the EZ forecourt client DLL and its wrapper EZInterface: the functions the pump
// monitor calls, each sent as a text line to the EZ server (stubs/PumpControllers) it logs on to.
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;

namespace Veltatec.Bombas.Monitor.Unmanaged
{
    public static class EZInterface
    {
        private const int OK = 0;
        private const int NAO_CONECTADO = 1;
        private static TcpClient client;
        private static StreamReader reader;
        private static StreamWriter writer;

        public static int ClientLogonEx(int clientId, short clientType, string serverName, short callPort, short eventsPort,
            int callTimeout, int eventHandle, IntPtr windowHandle, int windowMessage)
        {
            try
            {
                ClientLogoff();
                client = new TcpClient(serverName, callPort) { ReceiveTimeout = callTimeout };
                reader = new StreamReader(client.GetStream());
                writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                return OK;
            }
            catch (SocketException)
            {
                client = null;
                return NAO_CONECTADO;
            }
        }

        public static int ClientLogoff()
        {
            client?.Close();
            client = null;
            return OK;
        }

        public static int TestConnection() => client != null && client.Connected ? OK : NAO_CONECTADO;

        public static string ResultString(int res)
        {
            switch (res)
            {
                case OK: return "OK";
                case NAO_CONECTADO: return "Não conectado ao servidor EZ";
                case 2: return "Handle ou ordinal inválido";
                case 3: return "Abastecimento já travado";
                default: return "Erro " + res;
            }
        }

        public static int GetDeliveriesCount(ref int count) => Chamar(out var r, "GetDeliveriesCount") ?? Int(r, 1, ref count);

        public static int GetDeliveryByOrdinal(int ordinal, ref int id) => Chamar(out var r, "GetDeliveryByOrdinal", ordinal) ?? Int(r, 1, ref id);

        public static int GetDeliveryPropertiesEx3(int id, ref int hoseId, ref short pumpNumber, ref short pumpSide,
            ref double volume, ref short priceLevel, ref double price, ref double value, ref double value2,
            ref DateTime startTime, ref int customerNo, ref int deliveryState, ref int customerIdentificationCode,
            ref int customerIdentificationCode2, ref DateTime endTime, ref double presetValue, ref double volume1,
            ref double volume2, ref double totalizerVolume, ref double tankVolume, ref double value3,
            ref long odometer, ref int odometerErrorCode, ref int optStatus)
        {
            var res = Chamar(out var r, "GetDeliveryProperties", id);
            if (res != null) return res.Value;
            hoseId = int.Parse(r[1]);
            pumpNumber = short.Parse(r[2]);
            volume = Double(r[3]);
            price = Double(r[4]);
            value = Double(r[5]);
            startTime = endTime = new DateTime(long.Parse(r[6]));
            deliveryState = int.Parse(r[7]);
            customerIdentificationCode = int.Parse(r[8]);
            totalizerVolume = Double(r[9]);
            return OK;
        }

        public static int LockDelivery(int id) => Chamar(out _, "LockDelivery", id) ?? OK;

        public static int ClearDelivery(int id, short type) => Chamar(out _, "ClearDelivery", id) ?? OK;

        public static int GetHosesCount(ref int count) => Chamar(out var r, "GetHosesCount") ?? Int(r, 1, ref count);

        public static int GetHoseByOrdinal(int ordinal, ref int id) => Chamar(out var r, "GetHoseByOrdinal", ordinal) ?? Int(r, 1, ref id);

        public static int SetHosePrices(int id, short durationType, short priceType, double price1, double price2)
            => Chamar(out _, "SetHosePrice", id, price1.ToString(CultureInfo.InvariantCulture)) ?? OK;

        /// <summary>
        /// Sends the call and reads the answer; returns the error code, or null when the server says OK.
        /// </summary>
        private static int? Chamar(out string[] resposta, string funcao, params object[] args)
        {
            resposta = null;
            if (TestConnection() != OK) return NAO_CONECTADO;
            try
            {
                writer.WriteLine(funcao + (args.Length > 0 ? " " + string.Join(" ", args) : ""));
                var linha = reader.ReadLine();
                if (linha == null) return NAO_CONECTADO;
                resposta = linha.Split(' ');
                var res = int.Parse(resposta[0]);
                return res == OK ? (int?)null : res;
            }
            catch (IOException)
            {
                ClientLogoff();
                return NAO_CONECTADO;
            }
        }

        private static int Int(string[] resposta, int i, ref int valor)
        {
            valor = int.Parse(resposta[i]);
            return OK;
        }

        private static double Double(string texto) => double.Parse(texto, CultureInfo.InvariantCulture);
    }
}
