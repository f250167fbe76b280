/*
 * Checks a service user name and password against the first five CustomUsers entries in
 * ViewerApiSettings.xml in the all-users app folder. Empty input raises ArgumentNullException. A
 * wrong password, a missing or malformed file and a read error all end in the same bare
 * FaultException.
 */
using System;
using System.IO;
using System.IdentityModel.Selectors;
using System.ServiceModel;
using System.Xml;

namespace Viewer
{
	public class CustomUserNamePasswordValidator : UserNamePasswordValidator
	{
		/// <summary>
		/// The file is read again on every call, so edits to it apply to the next login.
		/// </summary>
		public override void Validate(string userName, string password)
		{
			if (string.IsNullOrEmpty(userName))
			{
				throw new ArgumentNullException(userName);
			}

			if (string.IsNullOrEmpty(password))
			{
				throw new ArgumentNullException(password);
			}

			string pathCustomAuthIDPWFiles = Path.Combine(UIConstants.AllUserAppDirPath, "ViewerApiSettings.xml");
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, Load does not fetch external entities or DTDs that the file refers
			// to.
			xmlDoc.XmlResolver = null;

			try
			{
				if (xmlDoc == null)
				{
					throw new FaultException();
				}
				
				// A missing file leaves the document empty, so DocumentElement is null below and
				// the login is refused.
				if (File.Exists(pathCustomAuthIDPWFiles))	{		xmlDoc.Load(pathCustomAuthIDPWFiles); }

				XmlElement root = xmlDoc.DocumentElement;
				if (root == null)
				{
					throw new FaultException();
				}

				XmlNode authenticationNode = root.SelectSingleNode("Authentication");
				if (authenticationNode == null)
				{
					throw new FaultException();
				}

				XmlNodeList customUsersNodeList = authenticationNode.SelectNodes("CustomUsers");
				if (customUsersNodeList == null)
				{
					throw new FaultException();
				}

				// 최대 사용자 수는 5명으로 제한한다.
				int maxCheckCntForAuthOfIDPw = 5;
				// Every CustomUsers node visited counts, even one skipped for lacking UserName or
				// Password, so a sixth entry is never checked.
				int approachCntForAuthOfIDPw = 0;

				bool isValidUser = false;
				foreach (XmlNode item in customUsersNodeList)
				{
					approachCntForAuthOfIDPw++;
					if (approachCntForAuthOfIDPw > maxCheckCntForAuthOfIDPw) break;

					XmlNode userNameNode = item.SelectSingleNode("UserName");
					XmlNode passwordNode = item.SelectSingleNode("Password");

					if (userNameNode == null || passwordNode == null)
					{
						continue;
					}

					string customUserName = userNameNode.InnerText;
					string customPassword = passwordNode.InnerText;

					// Custom 인증 시, 실제 계정 정보와 입력 대화 상자 상에 입력된 계정 정보가 일치하는지 확인한다..
					if (string.Equals(customUserName, userName) && string.Equals(customPassword, password))
					{
						isValidUser = true;
						break;
					}
				}

				if (!isValidUser)
				{
					throw new FaultException();
				}
			}
			catch
			{
				// Turns every failure inside the try block, including load and XPath errors, into
				// the same FaultException as a wrong password.
				throw new FaultException();
			}
		}
	}
}
