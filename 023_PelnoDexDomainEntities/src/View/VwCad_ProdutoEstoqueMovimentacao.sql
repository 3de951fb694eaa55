-- The stock card's movements: each movement of a packaging's stock, one row each, by its kind (cTipo, as
-- TipoEntradaSaidaEnum) from the source the stock queries read for that kind, with its date, value, people,
-- CFOP and user; in the product's unit (Entradas/Saidas: the quantity times the packaging's quantity and
-- factor) and as moved (EntradasComercial/SaidasComercial).
CREATE OR REPLACE VIEW `VwCad_ProdutoEstoqueMovimentacao` AS
SELECT M.`Codigo`, M.`cTipo`, M.`TipoDescricao`, M.`cEmpresa`, PE.`cProduto`, M.`cProdutoEmbalagem`, U.`Sigla` AS `UN`, M.`DataHora`,
	CASE WHEN M.`IsSaida` = 0 THEN CAST(M.`Quantidade` * PE.`QtdeEmbalagem` * (PE.`Fator` / 100) AS DECIMAL(15,4)) ELSE 0 END AS `Entradas`,
	CASE WHEN M.`IsSaida` = 1 THEN CAST(M.`Quantidade` * PE.`QtdeEmbalagem` * (PE.`Fator` / 100) AS DECIMAL(15,4)) ELSE 0 END AS `Saidas`,
	PE.`QtdeEmbalagem`,
	CASE WHEN M.`IsSaida` = 0 THEN M.`Quantidade` ELSE 0 END AS `EntradasComercial`,
	CASE WHEN M.`IsSaida` = 1 THEN M.`Quantidade` ELSE 0 END AS `SaidasComercial`,
	PE.`Fator` / 100 AS `EstoqueFator`, M.`ValorUnitario`, M.`cPessoaCliente`, M.`cPessoaVendedor`, M.`cCfop`, M.`cUsuario`
FROM (
	-- supplier invoices
	SELECT I.`Numero` AS `Codigo`, 1 AS `cTipo`, 'NFe Fornecedor' AS `TipoDescricao`, I.`cEmpresa`, I.`cProdutoEmbalagem`,
		TIMESTAMP(DATE(NF.`DataLancamento`), COALESCE(TIME(NF.`HoraSaida`), '00:00:00')) AS `DataHora`, I.`Quantidade`, 0 AS `IsSaida`,
		I.`ValorUnitarioLiquido` AS `ValorUnitario`, NULL AS `cPessoaCliente`, NULL AS `cPessoaVendedor`, I.`cCfop`, O.`cUsuario`
	FROM `TbOpr_NotaFiscalFornecedorItem` I
	INNER JOIN `TbCad_EFD_CFOP` C ON C.`cCfop` = I.`cCfop`
	INNER JOIN `TbOpr_NotaFiscalFornecedor` NF ON NF.`cEmpresa` = I.`cEmpresa` AND NF.`cPessoa` = I.`cPessoa` AND NF.`cNotaFiscalModelo` = I.`cNotaFiscalModelo`
		AND NF.`Serie` = I.`Serie` AND NF.`Numero` = I.`Numero`
	LEFT JOIN `TbOpr_Operacao` O ON O.`cEmpresa` = NF.`cEmpresa` AND O.`cOperacao` = NF.`cOperacao`
	WHERE NF.`IsEstoqueConfirmado` = 1 AND C.`IsConsumo` = 0 AND C.`IsComodato` = 0 AND C.`IsNaoContabilizaEstoqueNFFornecedor` = 0 AND NF.`IsNaoContabilizaEstoque` = 0
	UNION ALL
	-- own invoices out
	SELECT I.`Numero`, 2, 'NFe Propria Saida', I.`cEmpresa`, I.`cProdutoEmbalagem`, NF.`DataEmissao`, I.`Quantidade`, 1,
		I.`ValorUnitarioLiquido`, NF.`cDestinatarioPessoa`, NULL, I.`cCfop`, O.`cUsuario`
	FROM `TbOpr_NotaFiscalPropriaItem` I
	INNER JOIN `TbCad_EFD_CFOP` C ON C.`cCfop` = I.`cCfop`
	INNER JOIN `TbOpr_NotaFiscalPropria` NF ON NF.`cEmpresa` = I.`cEmpresa` AND NF.`cNotaFiscalModelo` = I.`cNotaFiscalModelo` AND NF.`Serie` = I.`Serie` AND NF.`Numero` = I.`Numero`
	LEFT JOIN `TbOpr_Operacao` O ON O.`cEmpresa` = NF.`cEmpresa` AND O.`cOperacao` = NF.`cOperacao`
	WHERE NF.`Estado` = 3 AND NF.`NumCOO` IS NULL AND C.`IsConsumo` = 0 AND C.`IsComodato` = 0 AND C.`IsEntrada` = 0 AND C.`IsReferenciado` = 0
		AND NF.`IsNaoContabilizaEstoque` = 0 AND C.`IsVendaEntregaFutura` = 0
	UNION ALL
	-- own invoices in
	SELECT I.`Numero`, 3, 'NFe Propria Entrada', I.`cEmpresa`, I.`cProdutoEmbalagem`, NF.`DataEmissao`, I.`Quantidade`, 0,
		I.`ValorUnitarioLiquido`, NF.`cDestinatarioPessoa`, NULL, I.`cCfop`, O.`cUsuario`
	FROM `TbOpr_NotaFiscalPropriaItem` I
	INNER JOIN `TbCad_EFD_CFOP` C ON C.`cCfop` = I.`cCfop`
	INNER JOIN `TbOpr_NotaFiscalPropria` NF ON NF.`cEmpresa` = I.`cEmpresa` AND NF.`cNotaFiscalModelo` = I.`cNotaFiscalModelo` AND NF.`Serie` = I.`Serie` AND NF.`Numero` = I.`Numero`
	LEFT JOIN `TbOpr_Operacao` O ON O.`cEmpresa` = NF.`cEmpresa` AND O.`cOperacao` = NF.`cOperacao`
	WHERE C.`IsEntrada` = 1 AND C.`IsConsumo` = 0 AND C.`IsComodato` = 0 AND C.`IsReferenciado` = 0 AND NF.`Estado` = 3
		AND NF.`IsNaoContabilizaEstoque` = 0 AND C.`IsVendaEntregaFutura` = 0
	UNION ALL
	-- fiscal printer sales
	SELECT V.`cVendaEcf`, 4, 'ECF Saida', I.`cEmpresa`, I.`cProdutoEmbalagem`, V.`DataHora`, I.`Quantidade`, 1,
		I.`PrecoUnitarioLiquido`, CL.`cPessoa`, VD.`cPessoa`, NULL, O.`cUsuario`
	FROM `TbOpr_VendaEcfItem` I
	INNER JOIN `TbOpr_VendaEcf` V ON V.`cVendaEcf` = I.`cVendaEcf` AND V.`cEmpresa` = I.`cEmpresa`
	INNER JOIN `TbOpr_Venda` VE ON VE.`cVenda` = V.`cVenda` AND VE.`cEmpresa` = V.`cEmpresa`
	LEFT JOIN `TbCad_Cliente` CL ON CL.`cCliente` = V.`cCliente`
	LEFT JOIN `TbCad_Vendedor` VD ON VD.`cVendedor` = V.`cVendedor`
	LEFT JOIN `TbOpr_Operacao` O ON O.`cEmpresa` = V.`cEmpresa` AND O.`cOperacao` = V.`cOperacao`
	WHERE V.`Estado` != 1 AND VE.`Estado` IN (0, 3) AND VE.`NumeroNF` IS NULL
		AND NOT EXISTS (SELECT 1 FROM `TbOpr_RetirarOperacaoItem` ROI WHERE ROI.`cEmpresa` = VE.`cEmpresa` AND ROI.`cVenda` = VE.`cVenda`)
	UNION ALL
	-- initial stock
	SELECT NULL, 5, 'Estoque Inicial', I.`cEmpresa`, I.`cProdutoEmbalagem`, I.`DataHora`, I.`EstoqueInicial`, 0, 0, NULL, NULL, NULL, NULL
	FROM `TbCad_ProdutoEstoqueInicial` I
	UNION ALL
	-- sales
	SELECT V.`cVenda`, 6, 'Venda', I.`cEmpresa`, I.`cProdutoEmbalagem`, V.`DataHora`, I.`Quantidade`, 1,
		I.`ValorUnitarioLiquido`, CL.`cPessoa`, VD.`cPessoa`, NULL, O.`cUsuario`
	FROM `TbOpr_AtendimentoItem` I
	INNER JOIN `TbOpr_Venda` V ON V.`cAtendimento` = I.`cAtendimento` AND V.`cEmpresa` = I.`cEmpresa`
	INNER JOIN `TbOpr_Atendimento` A ON A.`cAtendimento` = I.`cAtendimento` AND A.`cEmpresa` = I.`cEmpresa`
	LEFT JOIN `TbCad_Cliente` CL ON CL.`cCliente` = A.`cCliente`
	LEFT JOIN `TbCad_Vendedor` VD ON VD.`cVendedor` = A.`cVendedor`
	LEFT JOIN `TbOpr_Operacao` O ON O.`cEmpresa` = V.`cEmpresa` AND O.`cOperacao` = V.`cOperacao`
	WHERE I.`Estado` = 0 AND V.`Estado` != 10
		AND NOT EXISTS (SELECT 1 FROM `TbOpr_VendaEcf` VECF WHERE VECF.`cEmpresa` = V.`cEmpresa` AND VECF.`cVenda` = V.`cVenda`)
	UNION ALL
	-- stock adjustments in
	SELECT I.`cEntradaEstoque`, 7, 'Ajuste Entrada Estoque', I.`cEmpresa`, I.`cProdutoEmbalagem`, I.`DataHora`, I.`Quantidade`, 0, 0, NULL, NULL, NULL, O.`cUsuario`
	FROM `TbOpr_EntradaEstoque` I
	LEFT JOIN `TbOpr_Operacao` O ON O.`cEmpresa` = I.`cEmpresa` AND O.`cOperacao` = I.`cOperacao`
	UNION ALL
	-- stock adjustments out
	SELECT I.`cSaidaEstoque`, 8, 'Ajuste Saida Estoque', I.`cEmpresa`, I.`cProdutoEmbalagem`, I.`DataHora`, I.`Quantidade`, 1, 0, NULL, NULL, NULL, O.`cUsuario`
	FROM `TbOpr_SaidaEstoque` I
	LEFT JOIN `TbOpr_Operacao` O ON O.`cEmpresa` = I.`cEmpresa` AND O.`cOperacao` = I.`cOperacao`
	UNION ALL
	-- non-fiscal purchases
	SELECT C.`cCompraNaoFiscal`, 9, 'Entrada Estoque', I.`cEmpresa`, I.`cProdutoEmbalagem`, C.`DataHora`, I.`Quantidade`, 0,
		I.`ValorUnitarioLiquido`, NULL, NULL, NULL, O.`cUsuario`
	FROM `TbOpr_CompraNaoFiscalItem` I
	INNER JOIN `TbOpr_CompraNaoFiscal` C ON C.`cEmpresa` = I.`cEmpresa` AND C.`cCompraNaoFiscal` = I.`cCompraNaoFiscal`
	LEFT JOIN `TbOpr_Operacao` O ON O.`cEmpresa` = C.`cEmpresa` AND O.`cOperacao` = C.`cOperacao`
	WHERE C.`IsEstoqueConfirmado` = 1 AND C.`Estado` IN (1, 2)
	UNION ALL
	-- future delivery credited
	SELECT ROI.`cRetirarOperacao`, 10, 'Venda Futura Faturamento', ROI.`cEmpresa`, ROI.`cProdutoEmbalagem`, COALESCE(V.`DataHora`, RO.`Data`), ROI.`Quantidade`, 0,
		0, ROI.`cPessoa`, NULL, NULL, RO.`cUsuario`
	FROM `TbOpr_RetirarOperacaoItem` ROI
	LEFT JOIN `TbOpr_Venda` V ON V.`cVenda` = ROI.`cVenda` AND V.`cEmpresa` = ROI.`cEmpresa`
	LEFT JOIN `TbOpr_RetirarOperacao` RO ON RO.`cRetirarOperacao` = ROI.`cRetirarOperacao` AND RO.`cEmpresa` = ROI.`cEmpresa`
	WHERE ROI.`IsCredito` = 1
	UNION ALL
	-- sale returns
	SELECT VEI.`cOperacao`, 11, 'Estorno', VEI.`cEmpresa`, AI.`cProdutoEmbalagem`, VE.`DataUltimaAlteracao`, VEI.`Quantidade`, 0,
		VEI.`ValorUnitarioLiquido`, VE.`cPessoa`, NULL, VE.`cCfop`, VE.`cUsuarioUltimaAlteracao`
	FROM `TbOpr_VendaEstornoItem` VEI
	INNER JOIN `TbOpr_VendaEstorno` VE ON VE.`cEmpresa` = VEI.`cEmpresa` AND VE.`cOperacao` = VEI.`cOperacao`
	INNER JOIN `TbOpr_AtendimentoItem` AI ON AI.`cAtendimentoItem` = VEI.`cAtendimentoItem`
	WHERE VE.`Estado` IN (2, 3)
	UNION ALL
	-- miscellaneous exits
	SELECT I.`cSaidaDiversaEstoque`, 12, 'Saida Diversa', I.`cEmpresa`, I.`cProdutoEmbalagem`, S.`DataHoraConfirmacao`, I.`Quantidade`, 1,
		I.`PrecoCusto`, S.`cPessoa`, NULL, NULL, S.`cUsuarioConfirmacao`
	FROM `TbOpr_SaidaDiversaEstoqueItem` I
	INNER JOIN `TbOpr_SaidaDiversaEstoque` S ON S.`cEmpresa` = I.`cEmpresa` AND S.`cSaidaDiversaEstoque` = I.`cSaidaDiversaEstoque`
	WHERE S.`Estado` IN (2, 3)
	UNION ALL
	-- conditional sales out
	SELECT C.`cCondicional`, 13, 'Condicional Saida', CIC.`cEmpresa`, AI.`cProdutoEmbalagem`,
		TIMESTAMP(DATE(C.`DataCondicional`), COALESCE(TIME(C.`HoraCondicional`), '00:00:00')), CIC.`Quantidade`, 1,
		AI.`ValorUnitarioLiquido`, NULL, NULL, NULL, NULL
	FROM `VwOpr_CondicionalItemControle` CIC
	INNER JOIN `TbOpr_Condicional` C ON C.`cCondicional` = CIC.`cCondicional` AND C.`cEmpresa` = CIC.`cEmpresa`
	INNER JOIN `TbOpr_AtendimentoItem` AI ON AI.`cAtendimentoItem` = CIC.`cAtendimentoItem`
	UNION ALL
	-- future delivery withdrawn
	SELECT ROI.`cRetirarOperacao`, 14, 'Venda Futura Retirada', ROI.`cEmpresa`, ROI.`cProdutoEmbalagem`, RO.`Data`, ROI.`Quantidade`, 1,
		0, ROI.`cPessoa`, NULL, NULL, RO.`cUsuario`
	FROM `TbOpr_RetirarOperacaoItem` ROI
	INNER JOIN `TbOpr_RetirarOperacao` RO ON RO.`cRetirarOperacao` = ROI.`cRetirarOperacao` AND RO.`cEmpresa` = ROI.`cEmpresa`
	WHERE ROI.`IsCredito` = 0 AND RO.`IsConfirmado` = 1
	UNION ALL
	-- conditional sales back
	SELECT CI.`cCondicionalDevolucao`, 15, 'Condicional Entrada', CD.`cEmpresa`, AI.`cProdutoEmbalagem`, CD.`DataCondicionalDevolucao`,
		CI.`QuantidadeConfirmada` + CI.`QuantidadeDevolvida`, 0, AI.`ValorUnitarioLiquido`, NULL, NULL, NULL, CD.`cUsuarioLogado`
	FROM `TbOpr_CondicionalItem` CI
	INNER JOIN `TbOpr_CondicionalDevolucao` CD ON CD.`cCondicionalDevolucao` = CI.`cCondicionalDevolucao`
	INNER JOIN `TbOpr_AtendimentoItem` AI ON AI.`cAtendimentoItem` = CI.`cAtendimentoItem`
	WHERE CI.`IsConfirmado` = 1
	UNION ALL
	-- production output
	SELECT O.`cFichaTecnicaProducaoOperacao`, 16, 'Ficha Técnica Entrada', I.`cEmpresa`, I.`cProdutoEmbalagem`, O.`DataHora`, I.`Quantidade`, 0,
		0, NULL, NULL, NULL, OP.`cUsuario`
	FROM `TbOpr_FichaTecnicaProducaoOperacaoEntradaItem` I
	INNER JOIN `TbOpr_FichaTecnicaProducaoOperacao` O ON O.`cEmpresa` = I.`cEmpresa` AND O.`cFichaTecnicaProducaoOperacao` = I.`cFichaTecnicaProducaoOperacao`
	LEFT JOIN `TbOpr_Operacao` OP ON OP.`cEmpresa` = O.`cEmpresa` AND OP.`cOperacao` = O.`cFichaTecnicaProducaoOperacao`
	WHERE O.`Estado` = 1
	UNION ALL
	-- production input
	SELECT O.`cFichaTecnicaProducaoOperacao`, 17, 'Ficha Técnica Saída', I.`cEmpresa`, I.`cProdutoEmbalagem`, O.`DataHora`, I.`QuantidadeTotal`, 1,
		0, NULL, NULL, NULL, OP.`cUsuario`
	FROM `TbOpr_FichaTecnicaProducaoOperacaoSaidaItem` I
	INNER JOIN `TbOpr_FichaTecnicaProducaoOperacao` O ON O.`cEmpresa` = I.`cEmpresa` AND O.`cFichaTecnicaProducaoOperacao` = I.`cFichaTecnicaProducaoOperacao`
	LEFT JOIN `TbOpr_Operacao` OP ON OP.`cEmpresa` = O.`cEmpresa` AND OP.`cOperacao` = O.`cFichaTecnicaProducaoOperacao`
	WHERE O.`Estado` = 1
) M
INNER JOIN `TbCad_ProdutoEmbalagem` PE ON PE.`cProdutoEmbalagem` = M.`cProdutoEmbalagem`
INNER JOIN `TbCad_ProdutoUnidade` U ON U.`cProdutoUnidade` = PE.`cProdutoUnidade`
