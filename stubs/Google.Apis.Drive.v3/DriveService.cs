// Stand-in for the Google Drive API v3 client: the service and the upload of a file to the drive
// of the authorised account. The drive is a local store instead of Google's servers: a folder (app
// setting "GoogleDriveStore", by default "google-drive" under the temporary folder) holding one
// folder per Google account with the files uploaded to it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Upload;

namespace Google.Apis.Drive.v3
{
    public class DriveService : BaseClientService
    {
        public DriveService(Initializer initializer) : base(initializer)
        {
            Files = new FilesResource(Path.Combine(Pasta, (initializer.HttpClientInitializer as UserCredential)?.UserId ?? ""));
        }

        public FilesResource Files { get; }

        public override string Name => "drive";

        public override string BaseUri => "https://www.googleapis.com/drive/v3/";

        public override string BasePath => "drive/v3/";

        public override IList<string> Features => new string[0];

        public static class Scope
        {
            public const string DriveFile = "https://www.googleapis.com/auth/drive.file";
        }

        private static string Pasta => ConfigurationManager.AppSettings["GoogleDriveStore"] ?? Path.Combine(Path.GetTempPath(), "google-drive");
    }

    public class FilesResource
    {
        private readonly string pasta;

        public FilesResource(string pasta)
        {
            this.pasta = pasta;
        }

        public CreateMediaUpload Create(Data.File body, Stream stream, string contentType) => new CreateMediaUpload(pasta, body, stream);

        public class CreateMediaUpload
        {
            private readonly string pasta;
            private readonly Data.File body;
            private readonly Stream stream;

            public CreateMediaUpload(string pasta, Data.File body, Stream stream)
            {
                this.pasta = pasta;
                this.body = body;
                this.stream = stream;
            }

            public Data.File ResponseBody { get; private set; }

            /// <summary>
            /// Writes the stream as the named file of the account's drive; a failure is reported in
            /// the progress, as the client does.
            /// </summary>
            public IUploadProgress Upload()
            {
                try
                {
                    Directory.CreateDirectory(pasta);
                    using (var arquivo = System.IO.File.Create(Path.Combine(pasta, body.Name)))
                        stream.CopyTo(arquivo);
                    ResponseBody = new Data.File { Id = Guid.NewGuid().ToString("N"), Name = body.Name, Size = stream.Length };
                    return new Progresso { Status = UploadStatus.Completed, BytesSent = stream.Length };
                }
                catch (Exception ex)
                {
                    return new Progresso { Status = UploadStatus.Failed, Exception = ex };
                }
            }

            private class Progresso : IUploadProgress
            {
                public UploadStatus Status { get; set; }

                public long BytesSent { get; set; }

                public Exception Exception { get; set; }
            }
        }
    }
}

namespace Google.Apis.Drive.v3.Data
{
    public class File
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public long? Size { get; set; }
    }
}
