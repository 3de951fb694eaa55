CREATE OR REPLACE VIEW VwOpr_VendaItemGeral AS
SELECT I.*,
       COALESCE(I.cProduto, 0) AS ProdutoId,
       CASE WHEN I.Quantidade = 0 THEN 0
            ELSE ROUND((I.PrecoTotal + I.AcrescimoValor + I.AcrescimoValorRateioVenda - I.DescontoValor - I.DescontoValorRateioVenda) / I.Quantidade, 4) END AS PrecoUnitarioLiquido,
       I.PrecoTotal + I.AcrescimoValor + I.AcrescimoValorRateioVenda - I.DescontoValor - I.DescontoValorRateioVenda AS PrecoTotalLiquido,
       ROUND(I.PrecoNaoPromocional * I.Quantidade, 2) AS PrecoTotalNaoPromocional,
       ROUND(I.PrecoTotal * I.DescontoMaximoPercentual / 100, 2) AS DescontoMaximoValor,
       I.DescontoValor + I.DescontoValorRateioVenda AS DescontoValorTotal,
       I.AcrescimoValor + I.AcrescimoValorRateioVenda AS AcrescimoValorTotal,
       I.Preco AS ValorUnitarioComercialNF,
       COALESCE(I.PrecoUnitarioTributavel, I.Preco) AS ValorUnitarioTributavelNF,
       I.PrecoTotal AS ValorBrutoProdutoNF
  FROM TbOpr_VendaItem I
 
GO
