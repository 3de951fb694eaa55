namespace Veltatec.NFe.Model.Servicos.Evento
{
    /// <summary>
    /// Códigos de tipo de evento (tpEvento) emitidos pelo próprio emitente.
    /// </summary>
    public static class TipoEvento
    {
        public const int CartaCorrecao = 110110;
        public const int Cancelamento = 110111;
    }
}
