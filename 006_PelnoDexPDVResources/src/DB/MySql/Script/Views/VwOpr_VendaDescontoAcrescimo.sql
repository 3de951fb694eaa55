CREATE OR REPLACE VIEW VwOpr_VendaDesctoAcrescimo AS
SELECT V.cVenda,
       V.cRegistradoraAbertura,
       V.DescontoValor,
       V.AcrescimoValor,
       V.DescontoValor + V.DescontoValorProdutos AS DescontoTotalValor,
       V.AcrescimoValor + V.AcrescimoValorProdutos AS AcrescimoTotalValor,
       V.ValorTotal,
       COALESCE((SELECT SUM((I.PrecoVenda - I.Preco) * I.Quantidade) FROM TbOpr_VendaItem I WHERE I.cVenda = V.cVenda AND I.Cancelado = 0 AND I.TipoPreco = 3), 0) AS DescontoScanntechValor,
       COALESCE((SELECT SUM((I.PrecoVenda - I.Preco) * I.Quantidade) FROM TbOpr_VendaItem I WHERE I.cVenda = V.cVenda AND I.Cancelado = 0 AND I.TipoPreco = 1), 0) AS DescontoAtacadoValor,
       COALESCE((SELECT SUM((I.PrecoVenda - I.Preco) * I.Quantidade) FROM TbOpr_VendaItem I WHERE I.cVenda = V.cVenda AND I.Cancelado = 0 AND I.TipoPreco = 4), 0) AS DescontoConvenioValor
  FROM TbOpr_Venda V
 WHERE V.Estado NOT IN (0, 2)
GO
