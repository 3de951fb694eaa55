CREATE PROCEDURE SpOpr_VendaItemPrecoAtacado(IN pVendaId DOUBLE)
BEGIN
  SELECT I.cProduto,
         SUM(I.PrecoTotal) AS PrecoVendaTotal,
         ROUND(SUM(I.Quantidade) * MAX(I.PrecoAtacado), 2) AS PrecoAtacadoTotal
    FROM TbOpr_VendaItem I
   WHERE I.cVenda = pVendaId
     AND I.Cancelado = 0
     AND I.PrecoAtacado > 0
     AND I.QuantidadeAtacado > 0
   GROUP BY I.cProduto
  HAVING SUM(I.Quantidade) >= MAX(I.QuantidadeAtacado);
END
GO
