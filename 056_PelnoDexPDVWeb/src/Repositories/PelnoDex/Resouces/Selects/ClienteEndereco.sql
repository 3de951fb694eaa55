SELECT
    E.cEndereco AS Id,
    C.cCliente AS ClienteId,
    T.Descricao AS Tipo,
    E.Descricao AS Endereco,
    E.Numero,
    B.Nome AS Bairro,
    E.Complemento,
    E.CEP AS Cep,
    M.cMunicipio AS MunicipioId,
    M.Nome AS Municipio,
    M.UF
FROM TbCad_Cliente C
INNER JOIN TbCad_PessoaEndereco E ON E.cPessoa = C.cPessoa
LEFT JOIN TbCad_PessoaEnderecoTipo T ON T.cEnderecoTipo = E.cEnderecoTipo
LEFT JOIN TbCad_Bairro B ON B.cBairro = E.cBairro
LEFT JOIN TbCad_Municipio M ON M.cMunicipio = E.cMunicipio
WHERE C.cCliente = @cCliente
ORDER BY E.Padrao DESC, E.cEndereco
