/*
 * Wraps a single Paciente so that it gets its own element inside DadosPacientes.
 */
namespace PelnoDex.PDV.Epharma.Model;

public class DadosPacientes
{
    public Paciente? Paciente { get; set; }
}
