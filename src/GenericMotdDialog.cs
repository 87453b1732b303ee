/*
 * Fills a generic MOTD card from a ProtoGenericMotdData record and handles its buttons. Start
 * looks up the record named by MotdData.genericMotdDataProtoId, writes its localization keys,
 * images and portraits into the title, subtitle, button and three content slots, and keeps the
 * record in _genericData for later use. The action button's message name also comes from the
 * record. The handlers below all close the hosting MotdMainDialog through ClosePanel, and may also
 * open the market or pan the camera to a map target.
 */
using UnityEngine;

public class GenericMotdDialog : MonoBehaviour, IMotdData
{
	// === Accessors ===
	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog { get; set; }

	
	// === Assets ===
	public SVLocLabel _titleLabel;
	public SVLocLabel _subtitleLabel;
	public SVLocLabel _buttonLabel;
    public UIButtonMessage _buttonMessage;
	
	public SVLocLabel _content1_titleLabel;
	public SVLocLabel _content1_descLabel;
	public UISprite _content1_sprite;
	public GameObject _content1_portrait;

	public SVLocLabel _content2_titleLabel;
	public SVLocLabel _content2_descLabel;
	public UISprite _content2_sprite;
	public GameObject _content2_portrait;

	public SVLocLabel _content3_titleLabel;
	public SVLocLabel _content3_descLabel;
	public UISprite _content3_sprite;
	public GameObject _content3_portrait;
	
	/// <summary>
	/// Set in Start; it stays null when the proto id is empty or not found, and then
	/// CloseAndPanCameraToMapEntity only closes the panel.
	/// </summary>
	private ProtoGenericMotdData _genericData;


	// === Functions ===
	
    private void Start()
    {
		// MotdData is read without a null check, so the owner must assign it before Unity calls
		// Start. An empty id leaves every asset as the prefab laid it out.
		if (string.IsNullOrEmpty(MotdData.genericMotdDataProtoId) == false)
		{
            _genericData = SVProtoDatabase.GetDataByTypeAndId<ProtoGenericMotdData>(MotdData.genericMotdDataProtoId);
			if (_genericData != null)
			{
                // Populate assets

                if (_titleLabel != null && string.IsNullOrEmpty(_genericData.title_locKey) == false)
                {
                    _titleLabel.LocKey = _genericData.title_locKey;
                    _titleLabel.Localize();
                }

                if (_subtitleLabel != null && string.IsNullOrEmpty(_genericData.subtitle_locKey) == false)
                {
                    _subtitleLabel.LocKey = _genericData.subtitle_locKey;
                    _subtitleLabel.Localize();
                }

                if (_buttonLabel != null && string.IsNullOrEmpty(_genericData.button_locKey) == false)
                {
                    _buttonLabel.LocKey = _genericData.button_locKey;
                    _buttonLabel.Localize();
                }


                // NGUI's UIButtonMessage sends the message named in functionName when it is
                // clicked. With no message name in the data, the whole button object is
                // deactivated.
                if (_buttonMessage != null)
                {
                    if ( string.IsNullOrEmpty(_genericData.button_messageName) == false )
                    {
                        _buttonMessage.functionName = _genericData.button_messageName;
                        _buttonMessage.gameObject.SetActive(true);
                    }
                    else
                    {
                        _buttonMessage.gameObject.SetActive(false);
                    }
                }

                if (_content1_titleLabel != null && string.IsNullOrEmpty(_genericData.content1_title_locKey) == false)
                {
                    _content1_titleLabel.LocKey = _genericData.content1_title_locKey;
                    _content1_titleLabel.Localize();
                }
                if (_content1_descLabel != null && string.IsNullOrEmpty(_genericData.content1_desc_locKey) == false)
                {
                    _content1_descLabel.LocKey = _genericData.content1_desc_locKey;
                    _content1_descLabel.Localize();
                }

                // The first sprite is shown with the data's image, or hidden when the image field
                // is empty.
                if ( _content1_sprite != null )
				{
					if (string.IsNullOrEmpty(_genericData.content1_image) == false)
					{
						_content1_sprite.gameObject.SetActive(true);
						UIHelper.SetIcon(_genericData.content1_image, _content1_sprite, true);
					}
					else
					{
						_content1_sprite.gameObject.SetActive(false);
					}
				}

                if ( _content1_portrait != null )
                {
                    // The portrait starts hidden and is shown only when the data names a visual
                    // and a child AttachAndAnimate exists to take it as its PrefabPath.
                    _content1_portrait.SetActive(false);
                    if (string.IsNullOrEmpty(_genericData.content1_visualHeadUI) == false)
                    {
                        // This visual is expected to have and Attachable and Animating component
                        AttachAndAnimate ttl = _content1_portrait.GetComponentInChildren<AttachAndAnimate>();
                        if ( ttl != null )
                        {
                            ttl.PrefabPath = _genericData.content1_visualHeadUI;
                            _content1_portrait.SetActive(true);
                        }
                    }
                }

				if (_content2_titleLabel != null && string.IsNullOrEmpty(_genericData.content2_title_locKey) == false)
				{
					_content2_titleLabel.LocKey = _genericData.content2_title_locKey;
					_content2_titleLabel.Localize();
				}
				if (_content2_descLabel != null && string.IsNullOrEmpty(_genericData.content2_desc_locKey) == false)
				{
					_content2_descLabel.LocKey = _genericData.content2_desc_locKey;
					_content2_descLabel.Localize();
				}

                // Unlike the first slot, this outer check already requires an image, so an empty
                // content2_image leaves the sprite in whatever active state the prefab gave it.
                if ( _content2_sprite != null && string.IsNullOrEmpty(_genericData.content2_image) == false)
				{
					if (string.IsNullOrEmpty(_genericData.content2_image) == false)
					{
						_content2_sprite.gameObject.SetActive(true);
						UIHelper.SetIcon(_genericData.content2_image, _content2_sprite, true);
					}
					else
					{
						_content2_sprite.gameObject.SetActive(false);
					}
				}

                if (_content2_portrait != null)
                {
                    _content2_portrait.SetActive(false);
                    if (string.IsNullOrEmpty(_genericData.content2_visualHeadUI) == false)
                    {
                        // This visual is expected to have and Attachable and Animating component
                        AttachAndAnimate ttl = _content2_portrait.GetComponentInChildren<AttachAndAnimate>();
                        if (ttl != null)
                        {
                            ttl.PrefabPath = _genericData.content2_visualHeadUI;
                            _content2_portrait.SetActive(true);
                        }
                    }
                }

                if (_content3_titleLabel != null && string.IsNullOrEmpty(_genericData.content3_title_locKey) == false)
				{
					_content3_titleLabel.LocKey = _genericData.content3_title_locKey;
					_content3_titleLabel.Localize();
				}
				if (_content3_descLabel != null && string.IsNullOrEmpty(_genericData.content3_desc_locKey) == false)
				{
					_content3_descLabel.LocKey = _genericData.content3_desc_locKey;
					_content3_descLabel.Localize();
				}

                // As with the second slot, an empty content3_image leaves the sprite's active
                // state untouched.
                if (_content3_sprite != null && string.IsNullOrEmpty(_genericData.content3_image) == false)
				{
					if (string.IsNullOrEmpty(_genericData.content3_image) == false)
					{
						_content3_sprite.gameObject.SetActive(true);
						UIHelper.SetIcon(_genericData.content3_image, _content3_sprite, true);
					}
					else
					{
						_content3_sprite.gameObject.SetActive(false);
					}
				}

                if (_content3_portrait != null)
                {
                    _content3_portrait.SetActive(false);
                    if (string.IsNullOrEmpty(_genericData.content3_visualHeadUI) == false)
                    {
                        // This visual is expected to have and Attachable and Animating component
                        AttachAndAnimate ttl = _content3_portrait.GetComponentInChildren<AttachAndAnimate>();
                        if (ttl != null)
                        {
                            ttl.PrefabPath = _genericData.content3_visualHeadUI;
                            _content3_portrait.SetActive(true);
                        }
                    }
                }
			}
			else
			{
				// Invalid protoId
            }
        }
        else
        {
			// Invalid protoId
        }
    }

    private void OnCloseClick()
    {
        ClosePanel();
    }

    /// <summary>
    /// The market id field may hold a comma-separated list. A single id is opened directly. With
    /// several ids, the first one the player can still acquire wins, and the first id is used when
    /// none can.
    /// </summary>
    private void CloseAndOpenMarket()
    {
		if (MotdData != null)
        {          
        	string[] itemIds = MotdData.marketItemId.Split(new char[] { ',' });
        	      
        	// default to the first item
        	string targetTabId = itemIds[0];
        
        	if (itemIds.Length > 1)
        	{
        		// go down the list of available items, and show the first one that is still available
        		foreach (var itemId in itemIds)
        		{
        			IProtoMarketItem myMarketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId);
        			// Ownership counts placed world entities plus stored copies, and owning a hero
        			// with this id counts as exactly one. Example: for ids "a,b", where a has
        			// maxInstances 1 and one a is placed, 1 + 0 < 1 fails, so b, owned 0 times, is
        			// chosen.
        			int ownership = SVEntitiesManager.GetWorldEntitiesByProtoId(itemId).Count;
        			int storedCount = BackPorchManager.Instance.GetStoredCount(itemId);
        			if (HeroManager.Instance.GetHero(itemId) != null)
        			{
        				ownership = 1;
        			}
        			
        			if (ownership + storedCount < myMarketItem.maxInstances)
        			{
        				// found an available tab to show
                        targetTabId = itemId;
        				break;
        			}
				}
			}
			ClosePanel();
			
			Market.OpenDialog( targetTabId );
        }
    }
    
    /// <summary>
    /// Closes the whole MotdMainDialog that hosts this card; without a host reference nothing is
    /// closed.
    /// </summary>
    public void ClosePanel()
    {
		if (MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
        }
    }

    /// <summary>
    /// Resolves a map position from the record and pans the camera there after closing the panel.
    /// The panel closes even when the target cannot be found.
    /// </summary>
    public void CloseAndPanCameraToMapEntity()
    {
        ClosePanel();

		if (_genericData != null && _genericData.target_map_entity != null && _genericData.target_map_entity.Length > 0)
        {
			// target_offset_x and target_offset_y are offsets on the x and z axes, added to the
			// target's position. Example: an offset of (2, 5) over an expansion at (10, 0, 20)
			// pans to (12, 0, 25).
			Vector3 targetPosition = new Vector3(_genericData.target_offset_x, 0, _genericData.target_offset_y);
			// A land expansion with this id takes priority. Otherwise scene objects are searched
			// by the plain name, then with Unity's "(Clone)" instantiation suffix, then with a
			// "Construction_" prefix.
			ProtoLandExpansion expansion = LandExpansionManager.Instance.GetLandExpansion(_genericData.target_map_entity);
            if (expansion != null)
            {
                targetPosition += expansion.position;
            }
            else
            {
				GameObject target = GameActionUtils.FindObjectByName( _genericData.target_map_entity );
				if (target == null)
                {
					target = GameActionUtils.FindObjectByName(_genericData.target_map_entity + "(Clone)");
                }
                if (target == null)
				{
					target = GameActionUtils.FindObjectByName("Construction_" + _genericData.target_map_entity);
				}
                // An object sitting exactly at the world origin is treated like a missing one: the
                // error is logged and no pan happens.
                if ( target != null && target.transform.position != Vector3.zero)
                {
                    targetPosition += target.transform.position;
                }
                else
                {
					GameProtoActions.LogError("CloseAndPanCameraToMapEntity could not find target game object: " + _genericData.target_map_entity);
                    return;
                }
            }

            // A zoom of -1 passes 0 to the pan. Any other value is converted from the data's zoom
            // into a camera distance by SVRtsCameraController.GetNonNormalizedDistance.
            float zoom = ((_genericData.target_offset_zoom == -1.0f) ? 0.0f : (SVRtsCameraController.GetNonNormalizedDistance(_genericData.target_offset_zoom)));
            GameActionUtils.PanCameraUninterrupted(targetPosition, zoom);
        }
    }

}
