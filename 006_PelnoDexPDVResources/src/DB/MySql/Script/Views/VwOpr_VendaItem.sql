CREATE OR REPLACE VIEW VwOpr_VendaItem AS
SELECT I.*,
       COALESCE(I.cProduto, 0) AS ProdutoId,
       CASE WHEN I.Quantidade = 0 THEN 0
            ELSE ROUND((I.PrecoTotal + I.AcrescimoValor + I.AcrescimoValorRateioVenda - I.DescontoValor - I.DescontoValorRateioVenda) / I.Quantidade, 4) END AS PrecoUnitarioLiquido,
       I.PrecoTotal + I.AcrescimoValor + I.AcrescimoValorRateioVenda - I.DescontoValor - I.DescontoValorRateioVenda AS PrecoTotalLiquido,
       ROUND(I.PrecoNaoPromocional * I.Quantidade, 2) AS PrecoTotalNaoPromocional,
       ROUND(I.PrecoTotal * I.DescontoMaximoPercentual / 100, 2) AS DescontoMaximoValor,
       I.DescontoValor + I.DescontoValorRateioVenda AS DescontoValorTotal,
       I.AcrescimoValor + I.AcrescimoValorRateioVenda AS AcrescimoValorTotal,
       CASE WHEN I.Quantidade = 0 THEN I.Preco
            ELSE ROUND((I.PrecoTotal + I.AcrescimoValor + I.AcrescimoValorRateioVenda) / I.Quantidade, 10) END AS ValorUnitarioComercialNF,
       CASE WHEN COALESCE(I.QuantidadeTributavel, 0) = 0 THEN COALESCE(I.PrecoUnitarioTributavel, I.Preco)
            ELSE ROUND((I.PrecoTotal + I.AcrescimoValor + I.AcrescimoValorRateioVenda) / I.QuantidadeTributavel, 10) END AS ValorUnitarioTributavelNF,
       I.PrecoTotal + I.AcrescimoValor + I.AcrescimoValorRateioVenda AS ValorBrutoProdutoNF
  FROM TbOpr_VendaItem I
 WHERE I.Cancelado = 0
GO
