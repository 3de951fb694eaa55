// Stand-in for the forecourt the pump controllers watch: nozzles with price and totaliser, the
// deliveries they make, the attendant cards stored in the controller and the cards presented.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PumpControllers
{
    public class Bico
    {
        public int Numero { get; set; }
        public short Bomba { get; set; }
        public decimal Preco { get; set; }
        public decimal Encerrante { get; set; }
    }

    public class Abastecimento
    {
        public int Numero { get; set; }
        public Bico Bico { get; set; }
        public decimal Volume { get; set; }
        public decimal Preco { get; set; }
        public decimal Total { get; set; }
        public decimal Encerrante { get; set; }
        public DateTime DataHora { get; set; }
        public string Cartao { get; set; }
        public bool Bloqueado { get; set; }
    }

    public class CartaoLido
    {
        public string Cartao { get; set; }
        public Bico Bico { get; set; }
        public DateTime DataHora { get; set; }
    }

    /// <summary>
    /// The state every controller protocol reads and changes; each member locks it.
    /// </summary>
    public class Forecourt
    {
        public readonly object Sync = new object();
        public List<Bico> Bicos { get; } = new List<Bico>();
        /// <summary>Every delivery made, in order; the controllers keep them by number.</summary>
        public List<Abastecimento> Historico { get; } = new List<Abastecimento>();
        /// <summary>Deliveries not yet taken by the management system (&amp;I or ClearDelivery).</summary>
        public List<Abastecimento> Pendentes { get; } = new List<Abastecimento>();
        /// <summary>The attendant cards stored in the controller; a blank slot holds null.</summary>
        public List<string> Cartoes { get; } = new List<string>();
        public Queue<CartaoLido> CartoesLidos { get; } = new Queue<CartaoLido>();

        /// <summary>
        /// Nozzles 1..n, two to a pump, all at the given price.
        /// </summary>
        public Forecourt(int bicos, decimal preco)
        {
            for (var i = 1; i <= bicos; i++)
                Bicos.Add(new Bico { Numero = i, Bomba = (short)((i + 1) / 2), Preco = preco });
        }

        public Bico GetBico(int numero) => Bicos.FirstOrDefault(b => b.Numero == numero);

        /// <summary>
        /// The nozzle delivers the given litres at its price: the totaliser moves on and the delivery
        /// waits for the management system.
        /// </summary>
        public Abastecimento Abastecer(int bico, decimal litros, string cartao = null)
        {
            lock (Sync)
            {
                var b = GetBico(bico) ?? throw new ArgumentException("Bico " + bico + " inexistente.");
                b.Encerrante += litros;
                var a = new Abastecimento
                {
                    Numero = Historico.Count + 1,
                    Bico = b,
                    Volume = litros,
                    Preco = b.Preco,
                    Total = Math.Round(litros * b.Preco, 2, MidpointRounding.AwayFromZero),
                    Encerrante = b.Encerrante,
                    DataHora = DateTime.Now,
                    Cartao = cartao
                };
                Historico.Add(a);
                Pendentes.Add(a);
                return a;
            }
        }

        /// <summary>
        /// An attendant presents a card at a nozzle; the controller keeps the read until it is taken.
        /// </summary>
        public void ApresentarCartao(int bico, string cartao)
        {
            lock (Sync)
                CartoesLidos.Enqueue(new CartaoLido { Cartao = cartao, Bico = GetBico(bico), DataHora = DateTime.Now });
        }

        /// <summary>
        /// Stores the card in the first blank slot (or a new one) and returns the slot.
        /// </summary>
        public int GravarCartao(string cartao)
        {
            lock (Sync)
            {
                var slot = Cartoes.IndexOf(null);
                if (slot < 0)
                {
                    Cartoes.Add(cartao);
                    return Cartoes.Count - 1;
                }
                Cartoes[slot] = cartao;
                return slot;
            }
        }

        public void ApagarCartao(int slot)
        {
            lock (Sync)
                if (slot < Cartoes.Count)
                    Cartoes[slot] = null;
        }
    }
}
