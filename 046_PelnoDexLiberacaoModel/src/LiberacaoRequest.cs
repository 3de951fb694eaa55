/*
 * Mutable request data: a numeric contract id plus four nullable string fields.
 */
namespace PelnoDex.Liberacao.Model;
public class LiberacaoRequest
{
	public int ContratoId { get; set; }
	public string? Cnpj { get; set; }
	public string? HdSerial { get; set; }
	/// <summary>
	/// Dates stay raw strings here, with no parsing or format check.
	/// </summary>
	public string? DataInicial { get; set; }
	public string? DataFinal { get; set; }
}
