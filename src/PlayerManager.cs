/*
 * Moves the player between a top and a bottom road: space or a click sets a vertical velocity
 * toward the opposite road. Collisions with tagged objects change the run's score, the coin total
 * and the shared EnergyBar energy. Update swaps the sprite and the power object while that energy
 * is above zero. Hitting a spike or enemy without energy removes the player and opens the pause
 * menu.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour {

	public GameObject player;
	public Sprite normalImage;
	public Sprite poweredImage;
	public GameObject playerPower;
	public GameObject expoEffectDied;
	public GameObject expoEffectPowred;
	public GameObject expoEffectPnt1;
	public GameObject expoEffectPnt5;
	public GameObject expoEffectPnt10;
	public Vector2 jumpForce1 = new Vector2(0f,-0.1f);
	public Vector2 jumpForce2 = new Vector2(0f,0.1f);
	/// <summary>
	/// Starts true, so the first jump goes downward. Landing on the top or bottom road keeps it
	/// current.
	/// </summary>
	private bool isInTopEdge = true;


	// Use this for initialization
	void Start () {
		// Background music stays lowered while this object exists, and OnDestroy restores it.
		SoundManagerGame.shouldBgMusicDown = true;
	}

	void OnDestroy(){
		SoundManagerGame.shouldBgMusicDown = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Space jumps on release but the mouse jumps on press, so each action fires one jump.
		if (Input.GetKeyUp("space")) {
			ForceToJump();
		}

		
		if(Input.GetMouseButtonDown(0)){
			ForceToJump();
		} else if(Input.GetMouseButton(0)){
		} else if(Input.GetMouseButtonUp(0)){
			
		}
		
		
		// A power pickup sets energy to 10. While it stays above zero, the power object and
		// powered sprite are shown every frame.
		if(EnergyBar.minEnergy>0){
			playerPower.SetActive(true);
			gameObject.GetComponent<SpriteRenderer>().sprite = poweredImage;
		} else{
			playerPower.SetActive(false);
			gameObject.GetComponent<SpriteRenderer>().sprite = normalImage;
		}
		
		Vector2 posOnScreen = Camera.main.WorldToScreenPoint(transform.position);
		if(posOnScreen.x > Screen.width){
		} else if(posOnScreen.x < 0){
		}
        
	}

	private void ForceToJump(){
		player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		
		// Jump speed grows with the run's score and is capped at 42. A score of 50 gives 35, and
		// any score of 120 or more gives 42.
		float tempJumpHeight = 30f + (ScoreAndCoinManager.tempBestScore * 0.1f);
		if(tempJumpHeight > 42f){
			tempJumpHeight = 42f;
		}
		
		// The player always moves away from the road it last landed on: down from the top, up from
		// the bottom.
		if(isInTopEdge){
			player.GetComponent<Rigidbody2D>().velocity =  new Vector3(0f,-tempJumpHeight,0f);
		} else{
			player.GetComponent<Rigidbody2D>().velocity =  new Vector3(0f,tempJumpHeight,0f);
		}
	}
	
	void OnCollisionEnter2D (Collision2D target){
		if (target.gameObject.tag == "tag_road_top") {
			isInTopEdge = true;
			player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
		if (target.gameObject.tag == "tag_road_bottom") {
			isInTopEdge = false;
			player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
		
		if (target.gameObject.tag == "tag_coin") {
			SoundManagerGame.instance.playStopCollectCoinSound(true);
			Instantiate(expoEffectPnt1, this.transform.position, this.transform.rotation);
			ScoreAndCoinManager.tempBestScore ++;
			DataPreferance.instance.addToAvailableCoin(1);
			Destroy(target.gameObject);
		}
		
		if(target.gameObject.tag == "tag_diamond") {
			SoundManagerGame.instance.playStopCollectCoinSound(true);
			Instantiate(expoEffectPnt5, transform.position, transform.rotation);
			ScoreAndCoinManager.tempBestScore += 5;
			DataPreferance.instance.addToAvailableCoin(5);
			Destroy(target.gameObject);
		}
		
		
		if (target.gameObject.tag == "tag_power") {
			EnergyBar.minEnergy = 10;
			Destroy(target.gameObject);
		}
		
		
		// With energy, the obstacle is destroyed and the player gets 5 points and 5 coins. Without
		// energy, the player is deactivated and the pause menu opens 0.5 seconds later through
		// Invoke.
		if (target.gameObject.tag == "tag_spike" || target.gameObject.tag=="tag_enemy") {
			SoundManagerGame.instance.playExplosionBlast();
			if(EnergyBar.minEnergy>0){
				Instantiate(expoEffectPowred, transform.position, transform.rotation);
				Instantiate(expoEffectPnt5, transform.position, transform.rotation);
				ScoreAndCoinManager.tempBestScore += 5;
				DataPreferance.instance.addToAvailableCoin(5);
				Destroy(target.gameObject);
			} else{
				Instantiate(expoEffectDied, transform.position, transform.rotation);
				Handheld.Vibrate();
				Invoke("pauseMenuByElmevo",0.5f);
				gameObject.SetActive(false);
			}
		}
	}
	
	public void pauseMenuByElmevo(){
		PauseMenuManager.instance.OpenPauseMenuPanel();
	}

}
