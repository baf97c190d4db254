using System;
using System.ComponentModel;

using System.Net.Sockets;
using Rebex;
using Rebex.IO;
using Rebex.Net;

namespace Rebex.Samples
{
	/// <summary>
	/// Specifies how to verify remote certificate.
	/// </summary>
	public enum CertificateVerifyingMode
	{
		/// <summary>
		/// Accept any certificate (not recommended).
		/// </summary>
		AcceptAnyCertificate = 0,
		/// <summary>
		/// Certificate is verified using Windows Crypto API services.
		/// </summary>
		UseWindowsInfrastructure = 1,
		/// <summary>
		/// Only SHA-1 thumbprint is verified. Local value is required.
		/// </summary>
		LocalyStoredThumbprint = 2,
		/// <summary>
		/// Reject any certificate. No certificate will be accepted for connection.
		/// </summary>
		RejectCertificate = 3,
	}

	/// <summary>
	/// Specifies how to verify remote server key.
	/// </summary>
	public enum KeyVerifyingMode
	{
		/// <summary>
		/// Accept any key (not recommended).
		/// </summary>
		AcceptAnyKey = 0,
		/// <summary>
		/// Only fingerprint is verified. Local value is required.
		/// </summary>
		LocalyStoredFingerprint = 1,
		/// <summary>
		/// Reject any key. No key will be accepted for connection.
		/// </summary>
		RejectKey = 2,
	}

	/// <summary>
	/// Specifies a file transfer component that should be used to prepare a dialog.
	/// </summary>
	[Flags]
	public enum FileTransferComponent
	{
		/// <summary>
		/// File Transfer over FTP (SSL/TLS).
		/// </summary>
		[Description("FTP SSL")]
		Ftp = 1,
		/// <summary>
		/// File Transfer over SFTP (SSH).
		/// </summary>
		[Description("SFTP")]
		Sftp = 2,
		/// <summary>
		/// Unified file transfer engine.
		/// </summary>
		[Description("File Transfer")]
		FileTransfer = Ftp | Sftp,
	}

	/// <summary>
	/// Specifies a type of the resolve items dialog.
	/// </summary>
	public enum ResolveDialogMode
	{
		/// <summary>
		/// Unable to resolve entries because entry was not found on server (neither locally).
		/// </summary>
		EntryNotFound = 0,
		/// <summary>
		/// Unable to resolve entries because entry differs on source and destination.
		/// </summary>
		EntryDiffer = 1,
	}
}
