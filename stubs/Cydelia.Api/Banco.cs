// Stands in for the Cydelia API's database and rules (clients, bills, cards, Cielo payments), kept in memory.
// The "sent" SMS and e-mails are written to Console.Out, one line each, exactly:
//   [SMS para {celular, só dígitos}] Seu código de confirmação Cydelia é {4 dígitos}.
//   [E-mail para {email}] Olá, {nome}! Seu código de confirmação Cydelia é {4 dígitos}.
//   [SMS para {celular, só dígitos}] Sua nova senha Cydelia é {6 letras minúsculas e dígitos, começando por letra}.
// e.g. "[SMS para 11987654321] Seu código de confirmação Cydelia é 0412." (the celular is written as digits so
// that the code is the only 4-digit word: `\b\d{4}\b` or `é (\d{4})\.` finds it; new password: `senha .*? é (\S+)\.`)
// Not thread-safe by itself: Servidor locks the Banco around every call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using Cydelia.App.Models;
using Cydelia.Utils;
using Cydelia.Utils.ViewModels;
using Jarvis.Utils;

namespace Cydelia.Api
{
    internal class Resposta
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }

        public static Resposta Ok(string mensagem, object dados = null)
        {
            return new Resposta { IsSuccess = true, Message = mensagem, Data = dados };
        }

        public static Resposta Falha(string mensagem)
        {
            return new Resposta { IsSuccess = false, Message = mensagem };
        }
    }

    internal class ClienteBanco
    {
        public Cliente Dados { get; set; }
        public bool PessoaJuridica { get; set; }
        public string Senha { get; set; }
        public DateTime DataNascimento { get; set; }
        public Endereco Endereco { get; set; }
        public Emprestimo Emprestimo { get; set; }
        public string Codigo { get; set; }
        public bool Confirmado { get; set; }
    }

    internal class Conta
    {
        public int Id { get; set; }
        public int ClienteId { get; set; }
        public string Chave { get; set; }
        public string Descricao { get; set; }
        public long ValorCentavos { get; set; }
        public int QntParcelas { get; set; }
        public long ParcelaCentavos { get; set; }
        public double Taxa { get; set; }
        public byte[] Foto { get; set; }
        public DateTime DataCriacao { get; set; }
        public bool DocumentosEnviados { get; set; }
        public byte[] FotoDocumento { get; set; }
        public byte[] FotoSelfie { get; set; }
        public byte[] FotoEndereco { get; set; }
        public List<Cartao> Cartoes { get; } = new List<Cartao>();
        public List<Pagamento> Pagamentos { get; } = new List<Pagamento>();

        public long ValorPagarCentavos => QntParcelas * ParcelaCentavos;
        public long PagoCentavos => Pagamentos.Where(p => p.Capturado).Sum(p => p.Centavos);
        public long FaltaCentavos => ValorPagarCentavos - PagoCentavos;
        public bool Paga => DocumentosEnviados && FaltaCentavos <= 0;
        public Pagamento Pendente => Pagamentos.FirstOrDefault(p => !p.Capturado);
        public bool PodeDeletar => !DocumentosEnviados || (!Paga && Pendente == null && PagoCentavos == 0);
        public bool PodePagar => DocumentosEnviados && !Paga && Pendente == null && Cartoes.Any(c => !c.Usado);
    }

    internal class Cartao
    {
        public int Id { get; set; }
        public string UltimosDigitos { get; set; }
        public byte[] Foto { get; set; }
        public bool Usado { get; set; }
    }

    internal class Pagamento
    {
        public int CartaoId { get; set; }
        public string Bandeira { get; set; }
        public long Centavos { get; set; }
        public string Token { get; set; }
        public bool Autenticado { get; set; }
        public bool Capturado { get; set; }
        public DateTime Data { get; set; }
    }

    internal class Banco
    {
        private static readonly string[] Bandeiras = { "Visa", "Master", "Hipercard", "Hiper", "Elo", "Amex", "Diners", "JCB", "Aura" };

        private readonly double taxaMensal;
        private readonly List<ClienteBanco> clientes = new List<ClienteBanco>();
        private readonly List<Conta> contas = new List<Conta>();
        private readonly Dictionary<string, string> codigosPf = new Dictionary<string, string>();
        private readonly Dictionary<string, Dictionary<string, string>> ceps;
        private int proximoCliente = 1;
        private int proximaConta = 1;
        private int proximoCartao = 1;

        public Banco(double taxaMensal)
        {
            this.taxaMensal = taxaMensal;

            using (var arquivo = typeof(Banco).Assembly.GetManifestResourceStream("ceps.json"))
            {
                var lista = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(arquivo, new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
                ceps = lista.ToDictionary(c => Documento.Digitos(c["cep"]));
            }
        }

        //--------------------------------------------------------------------------------
        // AUTENTICAÇÃO
        //--------------------------------------------------------------------------------

        public Resposta Login(LoginViewModel model)
        {
            var cliente = ClientePf(model.CPF);

            if (cliente == null || cliente.Senha == null || cliente.Senha != model.Senha)
                return Resposta.Falha("CPF ou senha inválidos.");

            return Resposta.Ok("Login realizado com sucesso.", new Cliente
            {
                Id = cliente.Dados.Id,
                Nome = cliente.Dados.Nome,
                Cpf = cliente.Dados.Cpf,
                Celular = cliente.Dados.Celular,
                Email = cliente.Dados.Email
            });
        }

        public Resposta RecuperarSenha(RecuperarSenhaViewModel model)
        {
            var cliente = ClientePf(model.Cpf);

            if (cliente == null || Documento.Digitos(cliente.Dados.Celular) != Documento.Digitos(model.Celular))
                return Resposta.Falha("CPF ou celular não conferem com nenhum cadastro.");

            const string letras = "abcdefghjkmnpqrstuvwxyz";
            const string caracteres = letras + "23456789";
            var senha = letras[Random.Shared.Next(letras.Length)] + new string(Enumerable.Range(0, 5).Select(_ => caracteres[Random.Shared.Next(caracteres.Length)]).ToArray());

            cliente.Senha = senha.ToSHA1Encode();

            Console.WriteLine($"[SMS para {Documento.Digitos(cliente.Dados.Celular)}] Sua nova senha Cydelia é {senha}.");

            return Resposta.Ok("Enviamos uma nova senha para o seu celular.");
        }

        public Resposta AlterarSenha(AlterarSenhaViewModel model)
        {
            var cliente = clientes.FirstOrDefault(c => c.Dados.Id == model.Id && c.Senha != null);

            if (cliente == null)
                return Resposta.Falha("Cliente não encontrado.");

            if (cliente.Senha != model.SenhaAntiga)
                return Resposta.Falha("A senha antiga não confere.");

            if (model.NovaSenha.IsNullOrEmptyOrWhiteSpace())
                return Resposta.Falha("Informe a nova senha.");

            cliente.Senha = model.NovaSenha;

            return Resposta.Ok("Senha alterada com sucesso.");
        }

        //--------------------------------------------------------------------------------
        // CLIENTE PESSOA FÍSICA
        //--------------------------------------------------------------------------------

        public Resposta Simular(SimulacaoViewModel model)
        {
            var erro = ErroValorParcelas(Centavos(model.ValorTotal), model.QntParcelas);

            if (erro != null)
                return Resposta.Falha(erro);

            var parcela = Parcela(Centavos(model.ValorTotal), model.QntParcelas);

            return Resposta.Ok("Simulação realizada com sucesso.", new SimulacaoViewModel
            {
                ValorTotal = Centavos(model.ValorTotal) / 100.0,
                QntParcelas = model.QntParcelas,
                ValorParcela = Dinheiro(parcela),
                Taxa = taxaMensal
            });
        }

        public Resposta VerificarCpf(string cpf)
        {
            if (!Documento.CpfValido(cpf))
                return Resposta.Falha("CPF inválido.");

            if (ClientePf(cpf) != null)
                return Resposta.Falha("Este CPF já está cadastrado.");

            return Resposta.Ok("CPF disponível.");
        }

        public Resposta GerarCodigoPf(CodigoConfirmacaoViewModel model)
        {
            var erro = VerificarCpf(model.Cpf);

            if (!erro.IsSuccess)
                return erro;

            if (Documento.Digitos(model.Celular).Length < 10)
                return Resposta.Falha("Celular inválido.");

            var codigo = NovoCodigo();
            codigosPf[Documento.Digitos(model.Cpf)] = codigo;

            EnviarCodigo(model.Nome, model.Celular, model.Email, codigo);

            return Resposta.Ok("Enviamos um código de confirmação para o seu celular e e-mail.");
        }

        public Resposta CadastrarPf(CadastrarClientePfViewModel model)
        {
            var cpf = Documento.Digitos(model.Cpf);

            if (!codigosPf.TryGetValue(cpf, out var codigo) || codigo != model.CodigoConfirmacao?.Trim())
                return Resposta.Falha("Código de confirmação inválido.");

            var erro = VerificarCpf(model.Cpf);

            if (!erro.IsSuccess)
                return erro;

            if (model.Nome.IsNullOrEmptyOrWhiteSpace() || model.Celular.IsNullOrEmptyOrWhiteSpace() || model.Email.IsNullOrEmptyOrWhiteSpace() || model.Senha.IsNullOrEmptyOrWhiteSpace())
                return Resposta.Falha("Preencha todas as informações pessoais.");

            var conta = NovaConta(0, model.Valor, model.QntParcelas, model.ContaPagamento, model.Descricao, out var erroConta);

            if (conta == null)
                return Resposta.Falha(erroConta);

            var cliente = new ClienteBanco
            {
                Dados = new Cliente
                {
                    Id = proximoCliente++,
                    Nome = model.Nome.Trim(),
                    Cpf = Convert.ToUInt64(cpf).ToString(@"000\.000\.000\-00", CultureInfo.InvariantCulture),
                    Celular = model.Celular.Trim(),
                    Email = model.Email.Trim()
                },
                Senha = model.Senha,
                DataNascimento = model.DataNascimento
            };

            clientes.Add(cliente);
            conta.ClienteId = cliente.Dados.Id;
            contas.Add(conta);
            codigosPf.Remove(cpf);

            return Resposta.Ok("Cadastro realizado com sucesso.");
        }

        //--------------------------------------------------------------------------------
        // CLIENTE PESSOA JURÍDICA
        //--------------------------------------------------------------------------------

        public Resposta InformacoesIniciaisPj(Cliente model)
        {
            if (!Enum.IsDefined(model.TipoEmpresa) || !Enum.IsDefined(model.PorteEmpresa))
                return Resposta.Falha("Informe o tipo e o porte da empresa.");

            if ((model.TipoEmpresa == TipoEmpresa.ComercioVarejista || model.TipoEmpresa == TipoEmpresa.Profissional) && model.PorteEmpresa != PorteEmpresa.MicroEmpresa)
                return Resposta.Falha($"{model.TipoEmpresa.ToDescription()} só pode ser {PorteEmpresa.MicroEmpresa.ToDescription().ToLowerInvariant()}.");

            if (!Documento.CnpjValido(model.Cnpj))
                return Resposta.Falha("CNPJ inválido.");

            if (clientes.Any(c => c.PessoaJuridica && Documento.Digitos(c.Dados.Cnpj) == Documento.Digitos(model.Cnpj)))
                return Resposta.Falha("Este CNPJ já está cadastrado.");

            if (Documento.Digitos(model.Cep).Length != 8)
                return Resposta.Falha("CEP inválido.");

            var cliente = new ClienteBanco
            {
                PessoaJuridica = true,
                Dados = new Cliente
                {
                    Id = proximoCliente++,
                    TipoEmpresa = model.TipoEmpresa,
                    PorteEmpresa = model.PorteEmpresa,
                    Cnpj = model.Cnpj.Trim(),
                    Cep = model.Cep.Trim(),
                    DispositivoId = model.DispositivoId
                }
            };

            clientes.Add(cliente);

            return Resposta.Ok("Informações iniciais enviadas com sucesso.", cliente.Dados.Id);
        }

        public Resposta InformacoesDetalhadasPj(Cliente model)
        {
            var cliente = clientes.FirstOrDefault(c => c.PessoaJuridica && c.Dados.Id == model.Id);

            if (cliente == null)
                return Resposta.Falha("Cliente não encontrado.");

            if (model.RazaoSocial.IsNullOrEmptyOrWhiteSpace() || model.NomeFantasia.IsNullOrEmptyOrWhiteSpace() || model.DescricaoAtividade.IsNullOrEmptyOrWhiteSpace()
                || model.NomeSocio.IsNullOrEmptyOrWhiteSpace() || model.Celular.IsNullOrEmptyOrWhiteSpace() || model.Email.IsNullOrEmptyOrWhiteSpace() || !Enum.IsDefined(model.RamoAtividade))
                return Resposta.Falha("Preencha todas as informações da empresa.");

            cliente.Dados.RazaoSocial = model.RazaoSocial.Trim();
            cliente.Dados.NomeFantasia = model.NomeFantasia.Trim();
            cliente.Dados.Nome = model.NomeFantasia.Trim();
            cliente.Dados.RamoAtividade = model.RamoAtividade;
            cliente.Dados.DescricaoAtividade = model.DescricaoAtividade.Trim();
            cliente.Dados.Telefone = model.Telefone?.Trim();
            cliente.Dados.NomeSocio = model.NomeSocio.Trim();
            cliente.Dados.Celular = model.Celular.Trim();
            cliente.Dados.Email = model.Email.Trim();

            return Resposta.Ok("Informações da empresa enviadas com sucesso.");
        }

        public Resposta EnviarEndereco(Endereco model)
        {
            var cliente = clientes.FirstOrDefault(c => c.Dados.Id == model.ClienteId);

            if (cliente == null)
                return Resposta.Falha("Cliente não encontrado.");

            if (Documento.Digitos(model.Cep).Length != 8 || model.Rua.IsNullOrEmptyOrWhiteSpace() || model.Bairro.IsNullOrEmptyOrWhiteSpace()
                || model.Cidade.IsNullOrEmptyOrWhiteSpace() || model.Uf.IsNullOrEmptyOrWhiteSpace() || model.Numero.IsNullOrEmptyOrWhiteSpace())
                return Resposta.Falha("Preencha todas as informações do endereço.");

            cliente.Endereco = model;

            return Resposta.Ok("Endereço enviado com sucesso.");
        }

        public Resposta PedidoEmprestimo(Emprestimo model)
        {
            var cliente = clientes.FirstOrDefault(c => c.Dados.Id == model.ClienteId);

            if (cliente == null)
                return Resposta.Falha("Cliente não encontrado.");

            if (model.ValorSemJuros <= 0 || model.ValorSemJuros > 5000)
                return Resposta.Falha("O valor do empréstimo deve ser de até R$ 5.000,00.");

            cliente.Emprestimo = model;

            return Resposta.Ok("Pedido de empréstimo enviado com sucesso.");
        }

        public Resposta GerarCodigoPj(int clienteId)
        {
            var cliente = clientes.FirstOrDefault(c => c.PessoaJuridica && c.Dados.Id == clienteId);

            if (cliente == null)
                return Resposta.Falha("Cliente não encontrado.");

            if (cliente.Dados.Celular == null)
                return Resposta.Falha("Envie as informações da empresa antes de gerar o código.");

            cliente.Codigo = NovoCodigo();

            EnviarCodigo(cliente.Dados.NomeSocio, cliente.Dados.Celular, cliente.Dados.Email, cliente.Codigo);

            return Resposta.Ok("Enviamos um código de confirmação para o seu celular e e-mail.");
        }

        public Resposta ConferirCodigoPj(int clienteId, string codigo)
        {
            var cliente = clientes.FirstOrDefault(c => c.PessoaJuridica && c.Dados.Id == clienteId);

            if (cliente == null)
                return Resposta.Falha("Cliente não encontrado.");

            if (cliente.Codigo == null || cliente.Codigo != codigo?.Trim())
                return Resposta.Falha("Código de confirmação inválido.");

            cliente.Confirmado = true;
            cliente.Codigo = null;

            return Resposta.Ok("Cadastro confirmado com sucesso.");
        }

        //--------------------------------------------------------------------------------
        // CONTAS
        //--------------------------------------------------------------------------------

        public Resposta BuscarContas(int clienteId, string site)
        {
            if (!clientes.Any(c => c.Dados.Id == clienteId))
                return Resposta.Falha("Cliente não encontrado.");

            var lista = contas.Where(c => c.ClienteId == clienteId).OrderByDescending(c => c.Id).Select(c => Listar(c, site)).ToList();

            return Resposta.Ok(lista.Count == 0 ? "Nenhuma conta encontrada." : "Contas encontradas.", lista);
        }

        public Resposta DeletarConta(int contaId, int clienteId)
        {
            var conta = ContaDoCliente(contaId, clienteId);

            if (conta == null)
                return Resposta.Falha("Conta não encontrada.");

            if (!conta.PodeDeletar)
                return Resposta.Falha("Esta conta não pode mais ser deletada.");

            contas.Remove(conta);

            return Resposta.Ok("Conta deletada com sucesso.");
        }

        public Resposta PagarOutraConta(PagarOutraContaViewModel model)
        {
            if (!clientes.Any(c => c.Dados.Id == model.ClienteId && !c.PessoaJuridica))
                return Resposta.Falha("Cliente não encontrado.");

            var conta = NovaConta(model.ClienteId, model.Valor, model.QntParcelas, model.ContaPagamento, model.Descricao, out var erro);

            if (conta == null)
                return Resposta.Falha(erro);

            contas.Add(conta);

            return Resposta.Ok("Conta enviada com sucesso.");
        }

        public Resposta QntCartoes(int contaId)
        {
            var conta = contas.FirstOrDefault(c => c.Id == contaId);

            if (conta == null)
                return Resposta.Falha("Conta não encontrada.");

            return Resposta.Ok("Quantidade de cartões.", MaxCartoes(conta));
        }

        public Resposta EnviarDocumentos(EnviarDocumentosViewModel model)
        {
            var conta = ContaDoCliente(model.ContaId, model.ClienteId);

            if (conta == null)
                return Resposta.Falha("Conta não encontrada.");

            if (conta.DocumentosEnviados)
                return Resposta.Falha("Os documentos desta conta já foram enviados.");

            var documento = Bytes(model.FotoDocumento);
            var selfie = Bytes(model.FotoSelfie);

            if (documento == null)
                return Resposta.Falha("É necessário anexar uma foto do documento.");

            if (selfie == null)
                return Resposta.Falha("É necessário anexar uma selfie com o documento.");

            var cartoes = model.Cartoes ?? new List<ItemCartaoViewModel>();

            if (cartoes.Count < 1 || cartoes.Count > MaxCartoes(conta))
                return Resposta.Falha($"Informe de 1 até {MaxCartoes(conta)} cartões.");

            if (cartoes.Any(c => Bytes(c.FotoCartao) == null || c.UltimosDigitosCartao == null || c.UltimosDigitosCartao.Trim().Length != 4 || !c.UltimosDigitosCartao.Trim().All(char.IsDigit)))
                return Resposta.Falha("É necessário preencher as informações do cartão. Remova os cartões que não for utilizar.");

            foreach (var item in cartoes)
                conta.Cartoes.Add(new Cartao { Id = proximoCartao++, UltimosDigitos = item.UltimosDigitosCartao.Trim(), Foto = Bytes(item.FotoCartao) });

            conta.FotoDocumento = documento;
            conta.FotoSelfie = selfie;
            conta.FotoEndereco = Bytes(model.FotoEndereco);
            conta.DocumentosEnviados = true;

            return Resposta.Ok("Documentos enviados com sucesso.");
        }

        public Resposta PagamentoPermitido(int contaId, int clienteId)
        {
            var conta = ContaDoCliente(contaId, clienteId);

            if (conta == null)
                return Resposta.Falha("Conta não encontrada.");

            if (!conta.PodePagar)
                return Resposta.Falha("Esta conta não está aguardando pagamento.");

            var endereco = clientes.First(c => c.Dados.Id == clienteId).Endereco ?? new Endereco();

            return Resposta.Ok("Pagamento permitido.", new EnviarPagamentoViewModel
            {
                ContaId = conta.Id,
                ClienteId = clienteId,
                ValorPagar = conta.ValorPagarCentavos / 100.0,
                ValorPagoMomento = conta.PagoCentavos / 100.0,
                Cartoes = conta.Cartoes.Where(c => !c.Usado).Select(c => new CartaoViewModel { Id = c.Id, Nome = $"Cartão final {c.UltimosDigitos}" }).ToList(),
                Cep = endereco.Cep ?? string.Empty,
                Rua = endereco.Rua ?? string.Empty,
                Bairro = endereco.Bairro ?? string.Empty,
                Cidade = endereco.Cidade ?? string.Empty,
                Estado = endereco.Uf ?? string.Empty,
                Numero = endereco.Numero ?? string.Empty,
                Complemento = endereco.Complemento ?? string.Empty
            });
        }

        /// <summary>
        /// No card is charged in this stub. The number is only checked for length, the Luhn digit
        /// and its last four digits before the payment is recorded, whereas a real Cielo
        /// transaction goes to the card network, where it can be declined.
        /// </summary>
        public Resposta EnviarPagamento(EnviarPagamentoViewModel model, string site)
        {
            var conta = ContaDoCliente(model.ContaId, model.ClienteId);

            if (conta == null)
                return Resposta.Falha("Conta não encontrada.");

            if (!conta.PodePagar)
                return Resposta.Falha("Esta conta não está aguardando pagamento.");

            var cartao = conta.Cartoes.FirstOrDefault(c => c.Id == model.CartaoId);

            if (cartao == null)
                return Resposta.Falha("Cartão não encontrado.");

            if (cartao.Usado)
                return Resposta.Falha("Este cartão já foi utilizado.");

            var bandeira = Bandeiras.FirstOrDefault(b => b.Equals(model.BandeiraCartao?.Trim(), StringComparison.OrdinalIgnoreCase));

            if (bandeira == null)
                return Resposta.Falha("Bandeira do cartão inválida.");

            var numero = Documento.Digitos(model.NumeroCartao);

            if (numero.Length < 13 || numero.Length > 19 || !Luhn(numero))
                return Resposta.Falha("Número do cartão inválido.");

            if (!numero.EndsWith(cartao.UltimosDigitos))
                return Resposta.Falha($"O número informado não é o do cartão final {cartao.UltimosDigitos}.");

            if (!DateTime.TryParseExact(model.ValidadeCartao?.Trim(), "MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var validade)
                || validade.AddMonths(1) <= DateTime.Today)
                return Resposta.Falha("Validade do cartão inválida.");

            var codigo = model.CodigoSegurancaCartao?.Trim() ?? string.Empty;

            if (codigo.Length < 3 || codigo.Length > 4 || !codigo.All(char.IsDigit))
                return Resposta.Falha("Código de segurança inválido.");

            if (model.NomeCartao.IsNullOrEmptyOrWhiteSpace())
                return Resposta.Falha("Informe o nome impresso no cartão.");

            if (!Documento.CpfValido(model.CpfTitular))
                return Resposta.Falha("CPF do titular inválido.");

            if (model.Cep.IsNullOrEmptyOrWhiteSpace() || model.Rua.IsNullOrEmptyOrWhiteSpace() || model.Bairro.IsNullOrEmptyOrWhiteSpace()
                || model.Cidade.IsNullOrEmptyOrWhiteSpace() || model.Estado.IsNullOrEmptyOrWhiteSpace())
                return Resposta.Falha("Preencha o endereço da fatura.");

            var valor = Centavos(model.ValorDesejaPagar.CashToNumber());

            if (valor <= 0)
                return Resposta.Falha("Informe o valor que deseja pagar.");

            if (valor > conta.FaltaCentavos)
                return Resposta.Falha($"O valor não pode ser maior do que falta pagar ({Dinheiro(conta.FaltaCentavos)}).");

            if (valor < conta.FaltaCentavos && conta.Cartoes.Count(c => !c.Usado) == 1)
                return Resposta.Falha($"Com o último cartão é necessário pagar o que falta ({Dinheiro(conta.FaltaCentavos)}).");

            var pagamento = new Pagamento
            {
                CartaoId = cartao.Id,
                Bandeira = bandeira,
                Centavos = valor,
                Token = Guid.NewGuid().ToString("N"),
                Data = DateTime.Now
            };

            cartao.Usado = true;
            conta.Pagamentos.Add(pagamento);

            if (bandeira == "Visa" || bandeira == "Master")
                return Resposta.Ok("Autentique o pagamento no site da Cielo.", UrlAutenticacao(site, pagamento));

            pagamento.Capturado = true;

            return Resposta.Ok(MensagemPagamento("Pagamento realizado com sucesso.", conta), conta.Paga);
        }

        public Resposta ConfirmarPagamento(ConfirmarPagamentoViewModel model)
        {
            var conta = ContaDoCliente(model.ContaId, model.ClienteId);

            if (conta == null)
                return Resposta.Falha("Conta não encontrada.");

            var pagamento = conta.Pagamentos.FirstOrDefault(p => !p.Capturado && p.CartaoId == model.CartaoId);

            if (pagamento == null)
                return Resposta.Falha("Não há pagamento deste cartão aguardando confirmação.");

            if (!pagamento.Autenticado)
                return Resposta.Falha("O pagamento ainda não foi autenticado.");

            pagamento.Capturado = true;
            pagamento.Data = DateTime.Now;

            return Resposta.Ok(MensagemPagamento("Pagamento confirmado com sucesso.", conta), conta.Paga);
        }

        //--------------------------------------------------------------------------------
        // PÁGINAS (foto da conta, comprovante, autenticação da Cielo) E VIACEP
        //--------------------------------------------------------------------------------

        public byte[] FotoConta(string chave)
        {
            return contas.FirstOrDefault(c => c.Chave == chave)?.Foto;
        }

        public string Comprovante(string chave)
        {
            var conta = contas.FirstOrDefault(c => c.Chave == chave);

            if (conta == null || !conta.Paga)
                return null;

            var cliente = clientes.First(c => c.Dados.Id == conta.ClienteId);
            var texto = new StringBuilder();

            texto.Append("<html><head><meta charset=\"utf-8\"><title>Comprovante de pagamento</title></head><body>");
            texto.Append("<h1>Cydelia - Comprovante de pagamento</h1>");
            texto.Append($"<p>Operação: {conta.Id:D6}</p>");
            texto.Append($"<p>Cliente: {Html(cliente.Dados.Nome)} (CPF {Html(cliente.Dados.Cpf)})</p>");
            texto.Append($"<p>Conta: {Html(conta.Descricao)} - {Dinheiro(conta.ValorCentavos)}</p>");
            texto.Append($"<p>Parcelamento: {conta.QntParcelas}x de {Dinheiro(conta.ParcelaCentavos)} = {Dinheiro(conta.ValorPagarCentavos)}</p>");
            texto.Append("<ul>");

            foreach (var pagamento in conta.Pagamentos.Where(p => p.Capturado))
            {
                var cartao = conta.Cartoes.First(c => c.Id == pagamento.CartaoId);
                texto.Append($"<li>{pagamento.Data.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)} - {pagamento.Bandeira} final {cartao.UltimosDigitos}: {Dinheiro(pagamento.Centavos)}</li>");
            }

            texto.Append("</ul>");
            texto.Append($"<p>Total pago: {Dinheiro(conta.PagoCentavos)}</p>");
            texto.Append("</body></html>");

            return texto.ToString();
        }

        /// <summary>
        /// In this stub, opening this page is all the authentication a payment needs. With Cielo,
        /// the cardholder authenticates with the issuing bank before the payment can be captured.
        /// </summary>
        public string AutenticarCielo(string token)
        {
            var pagamento = contas.SelectMany(c => c.Pagamentos).FirstOrDefault(p => p.Token == token && !p.Capturado);

            if (pagamento == null)
                return null;

            pagamento.Autenticado = true;

            return "<html><head><meta charset=\"utf-8\"><title>Cielo</title></head><body>"
                + $"<h1>Pagamento autenticado</h1><p>O pagamento de {Dinheiro(pagamento.Centavos)} ({pagamento.Bandeira}) foi autenticado. "
                + "Volte ao aplicativo Cydelia e toque em CONFIRMAR PAGAMENTO.</p></body></html>";
        }

        /// <summary>
        /// Only CEPs listed in the embedded ceps.json are found here, unlike ViaCEP, which looks up
        /// any existing Brazilian CEP. An unknown CEP gives erro true in both.
        /// </summary>
        public object BuscarCep(string cep)
        {
            if (ceps.TryGetValue(Documento.Digitos(cep), out var endereco))
                return endereco;

            return new { erro = true };
        }

        //--------------------------------------------------------------------------------
        // MÉTODOS
        //--------------------------------------------------------------------------------

        private ClienteBanco ClientePf(string cpf)
        {
            var digitos = Documento.Digitos(cpf);

            return clientes.FirstOrDefault(c => !c.PessoaJuridica && Documento.Digitos(c.Dados.Cpf) == digitos);
        }

        private Conta ContaDoCliente(int contaId, int clienteId)
        {
            return contas.FirstOrDefault(c => c.Id == contaId && c.ClienteId == clienteId);
        }

        private Conta NovaConta(int clienteId, string valorTexto, int qntParcelas, string foto, string descricao, out string erro)
        {
            var valor = Centavos(valorTexto.CashToNumber());
            var bytes = Bytes(foto);

            erro = ErroValorParcelas(valor, qntParcelas);

            if (erro == null && bytes == null)
                erro = "É necessário anexar uma foto do boleto.";

            if (erro == null && descricao.IsNullOrEmptyOrWhiteSpace())
                erro = "Informe a descrição da conta.";

            if (erro != null)
                return null;

            return new Conta
            {
                Id = proximaConta++,
                ClienteId = clienteId,
                Chave = Guid.NewGuid().ToString("N"),
                Descricao = descricao.Trim(),
                ValorCentavos = valor,
                QntParcelas = qntParcelas,
                ParcelaCentavos = Parcela(valor, qntParcelas),
                Taxa = taxaMensal,
                Foto = bytes,
                DataCriacao = DateTime.Now
            };
        }

        private static string ErroValorParcelas(long valorCentavos, int qntParcelas)
        {
            if (valorCentavos < 6000)
                return "Nós só realizamos pagamentos de contas a partir de R$ 60,00.";

            if (qntParcelas < 2 || qntParcelas > 12)
                return "Informe uma parcela de 2 até 12.";

            return null;
        }

        // Tabela Price: PMT = V * i / (1 - (1 + i)^-n), arredondada ao centavo.
        private long Parcela(long valorCentavos, int qntParcelas)
        {
            var i = taxaMensal / 100;
            var parcela = i == 0 ? valorCentavos / (double)qntParcelas : valorCentavos * i / (1 - Math.Pow(1 + i, -qntParcelas));

            return (long)Math.Round(parcela, MidpointRounding.AwayFromZero);
        }

        // Um cartão por R$ 500 começados do valor da conta, no máximo 5.
        private static int MaxCartoes(Conta conta)
        {
            return (int)Math.Clamp((conta.ValorCentavos + 49999) / 50000, 1, 5);
        }

        private ListarContaViewModel Listar(Conta conta, string site)
        {
            var pendente = conta.Pendente;
            var parcial = conta.DocumentosEnviados && !conta.Paga && conta.PagoCentavos > 0;

            string status, cor;

            if (!conta.DocumentosEnviados)
            {
                status = "Aguardando documentos";
                cor = "#FFA500";
            }
            else if (conta.Paga)
            {
                status = "Pago";
                cor = "#32BA7C";
            }
            else if (pendente != null)
            {
                status = pendente.Autenticado ? "Aguardando confirmação" : "Aguardando autenticação";
                cor = "#6495ED";
            }
            else
            {
                status = "Aguardando pagamento";
                cor = "#6495ED";
            }

            return new ListarContaViewModel
            {
                Id = conta.Id,
                Descricao = conta.Descricao,
                ValorConta = Dinheiro(conta.ValorCentavos),
                QntParcelas = conta.QntParcelas,
                ValorParcela = Dinheiro(conta.ParcelaCentavos),
                ValorPagar = Dinheiro(conta.ValorPagarCentavos),
                StatusTexto = status,
                Cor = cor,
                NumeroOperacao = conta.Id.ToString("D6"),
                DataCriacao = conta.DataCriacao.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture),
                Observacao = parcial ? $"Pago até o momento: {Dinheiro(conta.PagoCentavos)}. Falta pagar {Dinheiro(conta.FaltaCentavos)}." : string.Empty,
                TemObservacao = parcial,
                UrlConta = $"{site}/conta/foto/{conta.Chave}/",
                UrlComprovantePagamento = conta.Paga ? $"{site}/conta/comprovante/{conta.Chave}/" : string.Empty,
                CieloAuthenticationUrl = pendente != null ? UrlAutenticacao(site, pendente) : string.Empty,
                CartaoId = pendente?.CartaoId ?? 0,
                PodeDeletar = conta.PodeDeletar,
                PodeEnviarDocumentos = !conta.DocumentosEnviados,
                PodeRealizarPagamento = conta.PodePagar,
                PodeAbrirComprovante = conta.Paga,
                PodeAutenticarPagamento = pendente != null && !pendente.Autenticado,
                PodeConfirmarPagamento = pendente != null
            };
        }

        private static string MensagemPagamento(string inicio, Conta conta)
        {
            return conta.Paga ? $"{inicio} Conta paga!" : $"{inicio} Falta pagar {Dinheiro(conta.FaltaCentavos)}.";
        }

        private static string UrlAutenticacao(string site, Pagamento pagamento)
        {
            return $"{site}/cielo/autenticar/{pagamento.Token}/";
        }

        private static string NovoCodigo()
        {
            return Random.Shared.Next(0, 10000).ToString("D4");
        }

        private static void EnviarCodigo(string nome, string celular, string email, string codigo)
        {
            Console.WriteLine($"[SMS para {Documento.Digitos(celular)}] Seu código de confirmação Cydelia é {codigo}.");

            if (!email.IsNullOrEmptyOrWhiteSpace())
                Console.WriteLine($"[E-mail para {email}] Olá, {nome}! Seu código de confirmação Cydelia é {codigo}.");
        }

        private static bool Luhn(string digitos)
        {
            var soma = 0;

            for (int i = 0; i < digitos.Length; i++)
            {
                var d = digitos[digitos.Length - 1 - i] - '0';

                if (i % 2 == 1)
                {
                    d *= 2;

                    if (d > 9)
                        d -= 9;
                }

                soma += d;
            }

            return soma % 10 == 0;
        }

        private static byte[] Bytes(string base64)
        {
            if (base64.IsNullOrEmptyOrWhiteSpace())
                return null;

            try
            {
                var bytes = Convert.FromBase64String(base64);

                return bytes.Length == 0 ? null : bytes;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static long Centavos(double valor)
        {
            return (long)Math.Round(valor * 100, MidpointRounding.AwayFromZero);
        }

        private static string Dinheiro(long centavos)
        {
            return (centavos / 100.0).ToCash();
        }

        private static string Html(string texto)
        {
            return WebUtility.HtmlEncode(texto ?? string.Empty);
        }
    }
}
