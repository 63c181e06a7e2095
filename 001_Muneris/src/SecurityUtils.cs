using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Symmetric encryption of save texts and markers, as base64. Decrypt gives string.Empty for
/// anything it cannot read.
/// </summary>
public static class SecurityUtils {
	static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("Cafe.SaveKey"));
	static readonly byte[] _iv = MD5.HashData(Encoding.UTF8.GetBytes("Cafe.SaveIV"));

	public static string Encrypt(string text){
		using(Aes aes = Aes.Create()){
			aes.Key = _key;
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? string.Empty), _iv));
		}
	}

	public static string Decrypt(string text){
		try{
			using(Aes aes = Aes.Create()){
				aes.Key = _key;
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), _iv));
			}
		}catch(Exception){
			return string.Empty;
		}
	}
}
