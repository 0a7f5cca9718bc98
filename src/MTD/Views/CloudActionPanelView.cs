/*
 * Shows one cloud dialog in one of two modes: a backup mode that offers an upload, and a restore
 * mode that asks whether to use a save found in the cloud. Init must run first, because it picks
 * the language key, stores the restore callback and turns on the matching container. Every text
 * lookup after that reads the tables with that key. Pressing upload hands the work to the cloud
 * service, and when its callback reports the outcome the panel swaps the backup group for a result
 * view. In restore mode the two buttons only pass true or false to the callback given to Init.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MTD.Business;
using MTD.Services;

namespace MTD.Views
{
    public class CloudActionPanelView : BasePanelView
    {
				/// <summary>
				/// Backing field for the lazy property below; it stays null until the first read.
				/// </summary>
				private CloudService _CloudService;
        public CloudService CloudService
    		{
    				// Resolves the service through Melsatra.SC on first read and caches it, so
    				// later reads reuse the same instance; OnUploadButtonClick is the only reader
    				// here.
    				get 
    				{
    						if (_CloudService == null)
    						{
    								_CloudService = Melsatra.SC.Resolve<CloudService>(); 
    						}

    						return _CloudService;
    				}
    		}

		    /// <summary>
		    /// Group shown after an upload finishes; Init hides it and the upload callback shows it
		    /// in place of the backup group.
		    /// </summary>
		    public GameObject ResultContainer;
		    public Text ResultText;
		    public Text ResultDescriptionText;
		    public Image ResultIcon;
		    public Text ConfirmButtonText;
		    /// <summary>
		    /// Group shown in backup mode, with the heading, description, last upload label and
		    /// upload button.
		    /// </summary>
		    public GameObject BackupContainer;
		    public Text BackupText;
		    public Text BackupDescriptionText;
		    public Text LastUploadText;
		    public Text UploadButtonText;
		    /// <summary>
		    /// Group shown in restore mode; its reject and restore buttons lead to the two click
		    /// handlers at the end of the class.
		    /// </summary>
		    public GameObject RestoreContainer;
		    public Text RestoreText;
		    public Text RestoreDescriptionText;
		    public Text RestoreDescriptionText2;
		    public Text RejectButtonText;
		    public Text RestoreButtonText;
				
				/// <summary>
				/// Receives the player's answer in restore mode: true from the restore button,
				/// false from the reject button. Init leaves it null when no callback is passed.
				/// </summary>
				private Action<bool> _restoreCallback;
				/// <summary>
				/// Mode flag set by Init; true selects the restore group and false selects the
				/// backup group.
				/// </summary>
				private bool _restore = true;
				/// <summary>
				/// Key into every text table below; Init always overwrites it, so this default only
				/// matters if a table is read before Init.
				/// </summary>
				private string _language = "EN";

				/// <summary>
				/// Each table maps the same ten language keys to one piece of text, and the lookups
				/// use the indexer, which throws KeyNotFoundException for a key a table lacks, so a
				/// new language needs an entry in every table. This table holds the label put
				/// before the last upload date.
				/// </summary>
				private Dictionary<string, string> CloudActionPanelText1 = new Dictionary<string, string>{
				{ "EN" 	            , "Last upload:" },
				{ "zhTW" 	          , "最後上傳時間:"},
				{ "zhCN" 	          , "最后上传时间:"},
				{ "FR" 	         	  , "Dernier chargement\u00A0:"},
				{ "PTBR" 	        	, "Último upload:"},
				{ "JP" 	        		, "更新:"},
				{ "KR" 	        		, "마지막 업로드:"},
				{ "Thai" 	      		, "อัปโหลดล่าสุด:"},
				{ "German" 					, "Zuletzt hochgeladen:"},
				{ "Spanish" 				, "Última carga:"}
				};
				
				/// <summary>
				/// Success heading, also reused as the first line of the success description.
				/// </summary>
				private Dictionary<string, string> CloudActionPanelText2 = new Dictionary<string, string>{
				{ "EN" 	         , "Cloud save success!" },
				{ "zhTW" 	       , "雲端儲存成功!"},
				{ "zhCN" 	       , "云端储存成功!"},
				{ "FR" 	         , "Sauvegarde dans le cloud réussie\u00A0!"},
				{ "PTBR" 	       , "Salvo na nuvem com sucesso!"},
				{ "JP" 	         , "クラウドセーブ 完了！"},
				{ "KR" 	         , "클라우드 저장 성공!"},
				{ "Thai" 	       , "บันทึกลงระบบคลาวด์สำเร็จ!"},
				{ "German" 				 , "Erfolgreich in der Cloud gespeichert!"},
				{ "Spanish" 			 , "Datos guardados en la nube"}
				};
				
				/// <summary>
				/// Heading shown when the upload callback reports failure.
				/// </summary>
				private Dictionary<string, string> CloudActionPanelText3 = new Dictionary<string, string>{
				{ "EN" 	         , "Cloud save failed!" },
				{ "zhTW" 	       , "雲端儲存失敗!"},
				{ "zhCN" 	       , "云端储存失败!"},
				{ "FR" 	         , "Échec de la sauvegarde dans le cloud\u00A0!"},
				{ "PTBR" 	       , "Falha ao salvar na nuvem!"},
				{ "JP" 	         , "クラウドセーブ 失敗！"},
				{ "KR" 	         , "클라우드 저장 실패!"},
				{ "Thai" 	       , "บันทึกลงระบบคลาวด์ล้มเหลว!"},
				{ "German" 				 , "Konnte nicht in der Cloud gespeichert werden!"},
				{ "Spanish" 			 , "No se pudo guardar en la nube"}
				};
				
				/// <summary>
				/// Longer failure text shown under the failure heading; it points the player to the
				/// iCloud sign-in settings.
				/// </summary>
				private Dictionary<string, string> CloudActionPanelText4 = new Dictionary<string, string>{
				{ "EN" 	         , "Cloud save failed, go to Settings > iCloud to check if you have signed into iCloud." },
				{ "zhTW" 	       , "雲端儲存失敗! 請重新登入iCloud。"},
				{ "zhCN" 	       , "云端储存失败! 请重新登入iCloud。"},
				{ "FR" 	         , "La sauvegarde dans le cloud a échoué, allez à Paramètres > iCloud pour vérifier si vous êtes connecté(e) à iCloud."},
				{ "PTBR" 	       , "Não foi possível salvar na nuvem, vá em Ajustes > iCloud para verificar se está conectado ao iCloud."},
				{ "JP" 	         , "クラウドセーブができませんでした。 「設定」>「iCloud」で、iCloud にサインインしているかご確認ください"},
				{ "KR" 	         , "클라우드 저장 실패. 설정 > iCloud로 가서 iCloud에 로그인되어 있는지 확인하세요."},
				{ "Thai" 	       , "บันทึกลงระบบคลาวด์ล้มเหลว ไปที่การตั้งค่า > iCloud เพื่อตรวจสอบว่าคุณได้ลงชื่อเข้าใช้ iCloud แล้วหรือไม่"},
				{ "German" 				 , "Speichern in der Cloud fehlgeschlagen. Öffne Einstellungen > iCloud, um zu sehen, ob du bei iCloud angemeldet bist."},
				{ "Spanish" 			 , "No se pudo guardar en la nube. Ve a Configuración > iCloud y verifica que iniciaste sesión."}
				};
				
				/// <summary>
				/// Label for the confirm button on the result view, set after both outcomes.
				/// </summary>
				private Dictionary<string, string> CloudConfirmText = new Dictionary<string, string>{
				{ "EN" 	         , "OKAY" },
				{ "zhTW" 	       , "好"},
				{ "zhCN" 	       , "好"},
				{ "FR" 	         , "OK"},
				{ "PTBR" 	       , "OK"},
				{ "JP" 	         , "OK"},
				{ "KR" 	         , "확인"},
				{ "Thai" 	       , "ตกลง"},
				{ "German" 				 , "OKAY"},
				{ "Spanish" 			 , "ACEPTAR"}
				};
				
				/// <summary>
				/// Heading of the backup group.
				/// </summary>
				private Dictionary<string, string> CloudActionPanelText5 = new Dictionary<string, string>{
				{ "EN" 	         , "Cloud Save" },
				{ "zhTW" 	       , "雲端儲存"},
				{ "zhCN" 	       , "云端储存"},
				{ "FR" 	         , "Sauvegarde dans le cloud"},
				{ "PTBR" 	       , "Salvar na nuvem"},
				{ "JP" 	         , "クラウドセーブ"},
				{ "KR" 	         , "클라우드 저장"},
				{ "Thai" 	       , "บันทึกลงระบบคลาวด์"},
				{ "German" 	     , "In der Cloud speichern"},
				{ "Spanish" 		 , "Guardar en la nube"}
				};
				
				/// <summary>
				/// Description of the backup group.
				/// </summary>
				private Dictionary<string, string> CloudActionPanelText6 = new Dictionary<string, string>{
				{ "EN" 	         , "After your first upload, your save will be automatically uploaded in the future." },
				{ "zhTW" 	       , "在第一次儲存成功後, 我們將定期備份你的遊戲記錄。"},
				{ "zhCN" 	       , "在第一次储存成功后, 我们将定期备份你的游戏记录。"},
				{ "FR" 	         , "Après votre premier chargement, vos futures sauvegardes seront automatiquement chargées."},
				{ "PTBR" 	       , "Após o primeiro upload, os jogos salvos serão carregados automaticamente no futuro."},
				{ "JP" 	         , "一度アップロードを行えば、その後は 自動で定期的にアップロードされます"},
				{ "KR" 	         , "처음으로 업로드를 하면, 그 뒤부터는 자동으로 저장이 업로드됩니다."},
				{ "Thai" 	       , "หลังจากการอัปโหลดครั้งแรกของคุณ เซฟของคุณจะอัปโหลดโดยอัตโนมัติในอนาคต"},
				{ "German" 	     , "Nach dem ersten Hochladen wird dein Speicherstand in Zukunft automatisch hochgeladen."},
				{ "Spanish" 		 , "Después de la primera carga, los datos se guardarán de forma automática."}
				};
				
				/// <summary>
				/// Label of the upload button.
				/// </summary>
				private Dictionary<string, string> CloudUploadText = new Dictionary<string, string>{
				{ "EN" 	         , "Upload" },
				{ "zhTW" 	       , "上傳"},
				{ "zhCN" 	       , "上传"},
				{ "FR" 	         , "Charger"},
				{ "PTBR" 	       , "Upload"},
				{ "JP" 	         , "アップロード"},
				{ "KR" 	         , "업로드"},
				{ "Thai" 	       , "อัปโหลด"},
				{ "German" 	     , "Hochladen"},
				{ "Spanish" 		 , "Descargar"}
				};
				
				/// <summary>
				/// Heading of the restore group.
				/// </summary>
				private Dictionary<string, string> CloudActionPanelText7 = new Dictionary<string, string>{
				{ "EN" 	         , "Cloud Restore" },
				{ "zhTW" 	       , "復原遊戲記錄"},
				{ "zhCN" 	       , "复原游戏记录"},
				{ "FR" 	         , "Restaurer le cloud"},
				{ "PTBR" 	       , "Restaurar da nuvem"},
				{ "JP" 	         , "クラウド復元"},
				{ "KR" 	         , "클라우드 복원"},
				{ "Thai" 	       , "การคืนค่าจากระบบคลาวด์"},
				{ "German" 	     , "Wiederherstellen aus der Cloud"},
				{ "Spanish" 		 , "Restaurar desde la nube"}
				};
				
				/// <summary>
				/// Question asked in restore mode.
				/// </summary>
				private Dictionary<string, string> CloudActionPanelText8 = new Dictionary<string, string>{
				{ "EN" 	         , "We have detected a uploaded cloud version of the game, use that saved file?" },
				{ "zhTW" 	       , "我們找到你有上傳了的遊戲記錄, 是否使用?"},
				{ "zhCN" 	       , "我们找到你有上传了的游戏记录, 是否使用?"},
				{ "FR" 	         , "Nous avons détecté une version du jeu dans le cloud, utiliser ce fichier sauvegardé\u00A0?"},
				{ "PTBR" 	       , "Nós detectamos uma versão do jogo na nuvem, quer usar esse arquivo salvo?"},
				{ "JP" 	         , "クラウドにアップロードされているセーブデータを 発見しました。そのセーブファイルを使いますか？"},
				{ "KR" 	         , "업로드된 클라우드 버전이 발견되었습니다. 해당 저장 파일을 사용하시겠습니까?"},
				{ "Thai" 	       , "เราตรวจพบว่ามีเวอร์ชันเกมที่อัปโหลดไว้บนระบบคลาวด์ ใช้ไฟล์ที่บันทึกนั้นหรือไม่?"},
				{ "German" 	     , "Wir haben eine hochgeladene Version in der Cloud entdeckt. Den Speicherstand verwenden?"},
				{ "Spanish" 		 , "Detectamos una versión de la partida cargada en la nube. ¿Quieres usarla?"}
				};
				
				/// <summary>
				/// Second line of the restore description.
				/// </summary>
				private Dictionary<string, string> CloudActionPanelText9 = new Dictionary<string, string>{
				{ "EN" 	         , "You can restore once per day!" },
				{ "zhTW" 	       , "每天只可以上傳一次。"},
				{ "zhCN" 	       , "每天只可以上传一次。"},
				{ "FR" 	         , "Vous pouvez restaurer une fois par jour\u00A0!"},
				{ "PTBR" 	       , "Você pode restaurar uma vez por dia!"},
				{ "JP" 	         , "復元は1日に1度しかできません！"},
				{ "KR" 	         , "복원은 하루에 한 번만 할 수 있습니다!"},
				{ "Thai" 	       , "คุณสามารถคืนค่าได้วันละครั้ง!"},
				{ "German" 	     , "Du kannst ihn einmal pro Tag wiederherstellen!"},
				{ "Spanish" 		 , "Puedes restaurar una vez por día."}
				};
				
				/// <summary>
				/// Label of the reject button.
				/// </summary>
				private Dictionary<string, string> CloudRejectText = new Dictionary<string, string>{
				{ "EN" 	         , "No Thanks" },
				{ "zhTW" 	       , "不用了"},
				{ "zhCN" 	       , "不用了"},
				{ "FR" 	         , "Non, merci"},
				{ "PTBR" 	       , "Não, obrigado"},
				{ "JP" 	         , "見ないよ"},
				{ "KR" 	         , "괜찮습니다"},
				{ "Thai" 	       , "ไม่ ขอบคุณ"},
				{ "German" 	     , "Nein, danke"},
				{ "Spanish" 		 , "No, gracias."}
				};
				
				/// <summary>
				/// Label of the restore button.
				/// </summary>
				private Dictionary<string, string> CloudRestoreText = new Dictionary<string, string>{
				{ "EN" 	         , "Restore" },
				{ "zhTW" 	       , "使用"},
				{ "zhCN" 	       , "使用"},
				{ "FR" 	         , "Restaurer"},
				{ "PTBR" 	       , "Restaurar"},
				{ "JP" 	         , "復元"},
				{ "KR" 	         , "복원"},
				{ "Thai" 	       , "คืนค่า"},
				{ "German" 	     , "Wiederherstellen"},
				{ "Spanish" 		 , "Restaurar"}
				};

        /// <summary>
        /// With the default arguments the panel opens in restore mode with no callback; a caller
        /// that wants backup mode passes false.
        /// </summary>
        public void Init(bool restore = true, Action<bool> restoreCallback = null)
        {
        	  _restore = restore;
        	  _restoreCallback = restoreCallback;
        	  
        	  // A stored "language" preference wins over the device language. Without one, the
        	  // system language is mapped to a table key, and any language not listed, English
        	  // included, falls back to EN. For example, a device set to SystemLanguage.Portuguese
        	  // with no stored preference gets PTBR.
        	  if (!PlayerPrefs.HasKey("language"))
	  		    {
	  				if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
	  				{
			  			_language = "zhTW";
			  		}
			  		else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
	  				{
			  			_language = "zhCN";
			  		}
			  		else if (Application.systemLanguage == SystemLanguage.French)
	  				{
			  			_language = "FR";
			  		}
			  		else if (Application.systemLanguage == SystemLanguage.Portuguese)
	  				{
			  			_language = "PTBR";
			  		}
			  		else if (Application.systemLanguage == SystemLanguage.Japanese)
	  				{
			  			_language = "JP";
			  		}
			  		else if (Application.systemLanguage == SystemLanguage.Korean)
	  				{
			  			_language = "KR";
			  		}
			  		else if (Application.systemLanguage == SystemLanguage.Thai)
	  				{
			  			_language = "Thai";
			  		}
			  		else if (Application.systemLanguage == SystemLanguage.German)
	  				{
			  			_language = "German";
			  		}
			  		else if (Application.systemLanguage == SystemLanguage.Spanish)
	  				{
			  			_language = "Spanish";
			  		}
			  		else
			  		{
			  			_language = "EN";
			  		}
			  	}
			  	else
			  	{
			  	  // The stored string is used as it is, so it must be one of the ten table keys
			  	  // for the lookups below to succeed.
			  	  _language = PlayerPrefs.GetString("language");
			  	}
  	
        	  // Exactly one mode group is shown, and the result group always starts hidden, so a
        	  // panel reused after an upload starts over.
        	  BackupContainer.SetActive(!_restore);
        	  RestoreContainer.SetActive(_restore);
        	  ResultContainer.SetActive(false);
        	  
        	  if (!_restore)
        	  {
        	  	BackupText.text = CloudActionPanelText5[_language];
        	  	BackupDescriptionText.text = CloudActionPanelText6[_language];
        	  	UploadButtonText.text = CloudUploadText[_language];
        	  	
        	  	// With no recorded cloud save the label is blanked rather than showing a bare
        	  	// label.
        	  	if (PlayerPrefs.HasKey("last_cloud_save_date"))
	        		{
	        			// The table text is joined with " {0}" before formatting, so the stored
	        			// string follows a space; for EN the label reads "Last upload:", a space,
	        			// then the stored value.
	        			LastUploadText.text = string.Format(CloudActionPanelText1[_language] + " {0}"
	        				, PlayerPrefs.GetString("last_cloud_save_date"));
	        		}
	        		else
	        		{
	        			LastUploadText.text = string.Empty;
	        		}
        	  }
        	  else
        	  {
        	  	// Restore mode fills only the restore group; the backup labels keep whatever they
        	  	// held before.
        	  	RestoreText.text = CloudActionPanelText7[_language];
        	  	RestoreDescriptionText.text = CloudActionPanelText8[_language];
        	  	RestoreDescriptionText2.text = CloudActionPanelText9[_language];
        	  	RejectButtonText.text = CloudRejectText[_language];
        	  	RestoreButtonText.text = CloudRestoreText[_language];
        	  }
        }

				/// <summary>
				/// Starts an upload and changes the panel only inside the result callback, so the
				/// backup group stays on screen until the service answers.
				/// </summary>
				public void OnUploadButtonClick()
				{
      			SoundManager.PlayButtonGeneral();
						// The lambda receives true on success. Both branches hide the backup
						// group, show the result group and set the icon, heading and description.
						CloudService.UploadDatabaseToCloud((result) => 
						{
							BackupContainer.SetActive(false);
							ResultContainer.SetActive(true);
							
							if (result)
  						{
  							// On success the description repeats the success heading and adds a
  							// second line. That line is wrapped in a rich-text color tag and
  							// carries the last upload date, read from PlayerPrefs when the
  							// callback runs.
  							ResultIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_cloudsuccess");
  							ResultText.text = CloudActionPanelText2[_language];
  							ResultDescriptionText.text = CloudActionPanelText2[_language] 
  																											+ "\n" + string.Format("<color=#345902>" + CloudActionPanelText1[_language] + " {0}</color>"
												        												, PlayerPrefs.GetString("last_cloud_save_date"));
							}
							else
							{
								// On failure the description is the longer iCloud hint, and no
								// date is shown.
								ResultIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_cloudfail");
								ResultText.text = CloudActionPanelText3[_language];
  							ResultDescriptionText.text = CloudActionPanelText4[_language];
							}
											
							// Set after either branch, so the button label follows the language
							// chosen in Init.
							ConfirmButtonText.text = CloudConfirmText[_language];
						});
				}
				
				/// <summary>
				/// Restore-mode answer "no": the sound is skipped when SoundManager is null, then
				/// the callback gets false. The callback is invoked directly, so Init must have
				/// been given one before this button can be pressed.
				/// </summary>
				public void OnRejectButtonClick()
				{
					if (SoundManager != null) {
            SoundManager.PlayButtonGeneral();
          }
					_restoreCallback(false);
				}
				
				/// <summary>
				/// Restore-mode answer "yes": plays the sound when SoundManager is present and
				/// passes true to the callback from Init.
				/// </summary>
				public void OnRestoreButtonClick()
				{
					if (SoundManager != null) {
            SoundManager.PlayButtonGeneral();
          }
					_restoreCallback(true);
				}
    }
}
