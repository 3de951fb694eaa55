-- Today's register entries of the company by what paid them: of sales, of receipts, and their total last (the widget bolds the
-- last row). Cash is the cash entries; the other columns are the document entries by their type (FaturamentoTipoEnum: Duplicata 2,
-- Cheque 4, Cartão 5).
CREATE OR REPLACE VIEW `VwWidget_VendasRecebimentosDiario` AS
SELECT CASE WHEN m.`cVenda` IS NOT NULL THEN 'Vendas' ELSE 'Recebimentos' END AS `Tipo`,
    SUM(m.`Dinheiro`) AS `Dinheiro`, SUM(m.`Duplicata`) AS `Duplicata`, SUM(m.`Cheque`) AS `Cheque`, SUM(m.`Cartao`) AS `Cartao`,
    SUM(m.`Dinheiro` + m.`Duplicata` + m.`Cheque` + m.`Cartao`) AS `ValorTotal`, m.`cEmpresa` AS `cEmpresa`
FROM (SELECT e.`cEmpresa`, e.`cVenda`, e.`cOperacaoRecebimento`, e.`Credito` - e.`Debito` AS `Dinheiro`, 0 AS `Duplicata`, 0 AS `Cheque`, 0 AS `Cartao`
      FROM `TbOpr_FinanceiroRegistradoraMovimentacaoEspecie` e WHERE e.`Data` = CURDATE()
      UNION ALL
      SELECT d.`cEmpresa`, d.`cVenda`, d.`cOperacaoRecebimento`, 0, CASE WHEN d.`Tipo` = 2 THEN d.`Credito` - d.`Debito` ELSE 0 END,
          CASE WHEN d.`Tipo` = 4 THEN d.`Credito` - d.`Debito` ELSE 0 END, CASE WHEN d.`Tipo` = 5 THEN d.`Credito` - d.`Debito` ELSE 0 END
      FROM `TbOpr_FinanceiroRegistradoraMovimentacaoDocumento` d WHERE d.`Data` = CURDATE()) m
WHERE m.`cVenda` IS NOT NULL OR m.`cOperacaoRecebimento` IS NOT NULL
GROUP BY m.`cEmpresa`, 1
UNION ALL
SELECT 'Total', SUM(m.`Dinheiro`), SUM(m.`Duplicata`), SUM(m.`Cheque`), SUM(m.`Cartao`), SUM(m.`Dinheiro` + m.`Duplicata` + m.`Cheque` + m.`Cartao`), m.`cEmpresa`
FROM (SELECT e.`cEmpresa`, e.`cVenda`, e.`cOperacaoRecebimento`, e.`Credito` - e.`Debito` AS `Dinheiro`, 0 AS `Duplicata`, 0 AS `Cheque`, 0 AS `Cartao`
      FROM `TbOpr_FinanceiroRegistradoraMovimentacaoEspecie` e WHERE e.`Data` = CURDATE()
      UNION ALL
      SELECT d.`cEmpresa`, d.`cVenda`, d.`cOperacaoRecebimento`, 0, CASE WHEN d.`Tipo` = 2 THEN d.`Credito` - d.`Debito` ELSE 0 END,
          CASE WHEN d.`Tipo` = 4 THEN d.`Credito` - d.`Debito` ELSE 0 END, CASE WHEN d.`Tipo` = 5 THEN d.`Credito` - d.`Debito` ELSE 0 END
      FROM `TbOpr_FinanceiroRegistradoraMovimentacaoDocumento` d WHERE d.`Data` = CURDATE()) m
WHERE m.`cVenda` IS NOT NULL OR m.`cOperacaoRecebimento` IS NOT NULL
GROUP BY m.`cEmpresa`
